/*
 * Drives the in-game HUD and session state: once enabled it picks the first game mode and, every
 * half second, passes a growing tick count to that mode's timed events. On the same tick it
 * refreshes the health, armor, stamina, kick cooldown, fuel and enemy displays, rewriting a text
 * only when its cached value has changed. Static fields hold state that other scripts read or set,
 * such as the current mode, fuel, stats and the isNullFuel request flag. Low fuel opens an offer
 * window that pauses the game, and watching a rewarded video to the end refills the fuel and
 * closes the window. Awake fills the shared clip table, so it must run before any call to
 * PlaySound or ChangeMainSounds.
 */
using System.Collections.Generic;
using GameEngine;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Advertisements;

/// <summary>
/// Order -1000 makes this class's Awake and OnEnable run before those of scripts with a later
/// order, so the static clips, mainAudio and currentMode are set before those scripts read them.
/// </summary>
[DefaultExecutionOrder(-1000)]
public class Game : MonoBehaviour {

	private static Game instance;

	/// <summary>
	/// Массив игровых режимов.
	/// </summary>
	public GameModes[] modes;

	/// <summary>
	/// Хранит информацию о текущем игровом режиме.
	/// </summary>
	public static GameModes currentMode;
	public static byte medkitUsed = 0;
	public static float vehicleFuel = 0f;
	public static float statPlayTime = 0f;
	[SerializeField] public static TypeGame currentTypeGame;
	private SpawnPoints playerPoints;

	#region Components

	[Header("Components")]
	public Text textHP;
	public Text textArmor;
	public Text textMoney;
	public Image stamina;
	public Image kickCdIm;
	public Text textZombies;
	public Light directionalLight;
	public static bool isNullFuel;
	public Image vehicleFuelImage;
	
	#endregion
	
	/// <summary>
	/// ТУТ ВСЕ ПЕРЕМЕНЫЕ ДЛЯ ОТСЛЕЖИВАНИЯ ЗНАЧЕНИЙ.
	/// </summary>
	#region Values

	private float          chacheHP         = 0f;
	private float          chacheArmor      = 0f;
	private int            chacheTime       = 0;
	private float		   cacheVehicleFuel = 0f;

	/// <summary>
	/// Индекс цикла, каждый цикл длится 0.5 секунды.
	/// </summary>
	private byte           timeTick         = 0;
	/// <summary>
	/// Количество таков. Используется для вызова ивентов.
	/// </summary>
	private int            globalTick       = 0;

	#endregion

	#region Sounds

	private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip> ();
	private static AudioSource audio;

	public GameObject audioSource;
	public static AudioSource mainAudio;
	
	private bool isFuelOffer = false;

	[Header ( "Audio" )]
	public AudioClip startWave, addMoney, missionMusic, defaultMusic, missionCompleteMusic;
	
	private Color defaultAmbientEquatorColor;
	private Color defaultAmbientSkyColor;

	#endregion


	/// <summary>
	/// name must be one of the five keys added in Awake; any other name makes the lookup throw
	/// KeyNotFoundException.
	/// </summary>
	public static void PlaySound ( string name ) {
		audio.PlayOneShot ( clips[name] );
	}

	void Awake () {
		
		instance = this;
		Time.timeScale = 1f;
		
		audio = GetComponent<AudioSource> ();
		// The static table outlives this object, so it is cleared first; on a second Awake, Add
		// would otherwise throw ArgumentException for keys already present.
		clips.Clear ();

		clips.Add ( "startWave", startWave );
		clips.Add ( "addMoney", addMoney );
		clips.Add ( "missionMusic", missionMusic );
		clips.Add ( "defaultMusic", defaultMusic );
		clips.Add ( "missionCompleteMusic", missionCompleteMusic );

		currentTypeGame = TypeGame.None;
		mainAudio = audioSource.GetComponent<AudioSource> ();
		
		isFuelOffer = PlayerPrefsUtility.GetBool("isFuelOffer", false);

		playerBase = FindObjectOfType<PlayerBase>();
		ChangeMission();
	}

	public static void ApplyGameSettings () {
		Engine.cameraScript.mouseSensitivity = SettingsManager.settings.sensitivity;
		Engine.cameraScript.mouseSensitivityAIM = SettingsManager.settings.sensitivityAIM;
	}

	/*** ХУКИ МОНОБЕХИВОРА ***/


	void OnEnable () {

		// modes must hold at least one entry, and the first entry is the mode that starts.
		currentMode = modes[0];
		// Delay runs at once and then every 0.5 seconds, so tick n comes about n/2 seconds after
		// enabling; for example, tick 10 comes near 5 seconds.
		InvokeRepeating ( "Delay", 0f, 0.5f );
		Engine.UI.FadeOut ();
		ApplyGameSettings ();
		ClearStat ();
	}

	private void ClearStat () {
		medkitUsed = 0;
		statPlayTime = 0f;
	}

	void Update () {
		
	}

	private void Delay () {
		
		// The mode receives the count before the increment at the end of Delay, so its first call
		// sees 0.
		currentMode.EventByTime ( globalTick );

		stamina.fillAmount = Engine.player.currentStamina / Engine.player.defaultStamina;
		// The kick cooldown bar uses a fixed scale of 5, so a kickCD of 2.5 fills half the bar.
		kickCdIm.fillAmount = Engine.player.kickCD / 5f;

		// The caches start at 0, so a value that is still 0 on the first tick leaves the label as
		// the scene set it. A health of 47.6 shows as 48 and turns on the low-HP offer, because
		// the check uses the unrounded 47.6, which is at most 50.
		if ( chacheHP != Engine.player.currentHealth ) {
			chacheHP = Engine.player.currentHealth;
			textHP.text = Mathf.Round ( Engine.player.currentHealth ).ToString ();
			Engine.UI.ToggleOffer ( Offers.LowHP, chacheHP <= 50 );
		}

		if ( chacheArmor != Engine.player.currentArmor ) {
			chacheArmor = Engine.player.currentArmor;
			textArmor.text = Mathf.Round ( Engine.player.currentArmor ).ToString ();
			// Each armor change is saved under a key that includes the player id.
			PlayerPrefs.SetFloat("currentArmor" + Engine.playerId, (Engine.player.currentArmor));
		}

		// Fuel runs on a 0 to 100 scale. Below 15 the bar animates, and below 10 the offer also
		// opens unless the saved isFuelOffer is set; for example, fuel 12 only animates, while
		// fuel 8 also opens the offer. OpenFuel sets iDontNeedFuel, which keeps this branch
		// skipped until a finished rewarded video clears it.
		if ( cacheVehicleFuel != vehicleFuel ) {
			cacheVehicleFuel = vehicleFuel;
			vehicleFuelImage.fillAmount = vehicleFuel / 100;
			if (!iDontNeedFuel)
			{
				if (vehicleFuel < 15)
				{
					vehicleFuelImage.GetComponent<Animation>().enabled = true;
					if (vehicleFuel < 10)
					{
						if (vehicleFuel <= 0)
						{
							AppMetrica.Instance.ReportEvent("Закончился бензин в машине");
							Debug.Log("Закончился бензин в машине");
						}
						if (!isFuelOffer)
						{
							OpenFuel();
							AppMetrica.Instance.ReportEvent("Показан оффер на бензин");
							Debug.Log("Показан оффер на бензин");
						}
					}
				}
				else
				{
					vehicleFuelImage.GetComponent<Animation>().enabled = false;
				}
			}
		}
	
		// Any code can raise this one-shot request: the tick opens the offer and clears the flag,
		// so each request shows the window once.
		if (isNullFuel)
		{
			OpenOffer();
			isNullFuel = false;
		}

		if ( currentTypeGame == TypeGame.Rampage ) {
			// Rampage shows progress against the kill target, such as "12 / 50", while the other
			// types show only the count.
			textZombies.text = Engine.Status.enemiesCount.ToString () + " / " + countYouCanKill;
		} else {
			textZombies.text = Engine.Status.enemiesCount.ToString ();
		}
		
		globalTick++;
	}

	/// <summary>
	/// Showing the window pauses the game with a timeScale of 0, and hiding it restores 1.
	/// </summary>
	public void OpenCloseFuelOffer( bool isActive)
	{
		fuelOffer.SetActive(isActive);
		if (isActive)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	public void CloseOffer()
	{
		OpenCloseFuelOffer(false);
		AppMetrica.Instance.ReportEvent("Отказался от оффера на бензин");
		Debug.Log("Отказался от оффера на бензин");
	}

	public void RewardFullFuel()
	{
		ShowRewardedAd();
	}
	
	/// <summary>
	/// The game is paused before the connection is checked. The video plays only if the
	/// rewardedVideo placement is ready, and its result arrives in HandleShowResult.
	/// </summary>
	public void ShowRewardedAd() {
		Time.timeScale = 0;
        
		if (!DraveLio.ADManager.InternetAvailable(false)) {
			DraveLio.ADManager.ShowNOInternetConnectionON();
			return;
		}
        
		if (Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}

	/// <summary>
	/// Only a Finished result grants fuel: it sets both the shared vehicleFuel and the current
	/// vehicle's fuel to 100, stops the animation, closes the offer (which unpauses the game) and
	/// clears iDontNeedFuel so that low-fuel checks resume.
	/// </summary>
	private void HandleShowResult(ShowResult result) {
		switch (result) {
			case ShowResult.Finished:
				// Коды для получения награды игроку.
				vehicleFuel = 100;
				playerBase.currentVehicle.fuel = 100;
				vehicleFuelImage.GetComponent<Animation>().enabled = false;
				
				AppMetrica.Instance.ReportEvent("Принял оффер на бензин");
				Debug.Log("Принял оффер на бензин");
				
				OpenCloseFuelOffer(false);

				iDontNeedFuel = false;
				break;
		}
	}

	public void OpenOffer()
	{
		OpenCloseFuelOffer(true);
		AppMetrica.Instance.ReportEvent("Вызвал оффер на бензин");
		Debug.Log("Вызвал оффер на бензин");
		Time.timeScale = 0f;
	}
	/// <summary>
	/// Does the same as OpenOffer and also sets iDontNeedFuel, which stops Delay from reopening the
	/// offer on later fuel changes.
	/// </summary>
	public void OpenFuel()
	{
		OpenCloseFuelOffer(true);
		AppMetrica.Instance.ReportEvent("Вызвал оффер на бензин");
		Debug.Log("Вызвал оффер на бензин");
		iDontNeedFuel = true;
		Time.timeScale = 0f;
	}

	public void DebugType()
	{
		Debug.Log("########" + currentTypeGame);
	}

	/// <summary>
	/// Uses clips filled in Awake: Default plays at volume 0.5 and Mission at 0.2, and Play starts
	/// the chosen clip from the beginning.
	/// </summary>
	public static void ChangeMainSounds(TypeMusic typeMusic)
	{
		switch (typeMusic)
		{
			case TypeMusic.Default:
				mainAudio.clip = clips["defaultMusic"];
				mainAudio.volume = 0.5F;
				break;	
			case TypeMusic.Mission:
				mainAudio.clip = clips["missionMusic"];
				mainAudio.volume = 0.2F;
				break;
		}
		mainAudio.Play();
	}

	public GameObject fuelOffer;
	private PlayerBase playerBase;
	private bool iDontNeedFuel;

	public static int numMission = 0;
	public static int maxNumMission = 4;

	public enum TypeGame {
		Rampage,
		Wave,
		Story,
		None
	}

	public TypeMusic currentTypeMusic = TypeMusic.Mission;
	public enum TypeMusic {
		Mission,
		Default
	}

	public static int countYouCanKill;

	public static bool isCity = false;
	private float nextCheckInternet;
	private bool noInternetSceneLoaded = false;

	/// <summary>
	/// Until the tutorial is completed the mission index stays 0. After that it comes from the
	/// saved numScriptMission value, which defaults to 0, and story mode is turned on.
	/// </summary>
	public static void ChangeMission(){
		if(!Preferences.GetBool("tutorial_completed")){
			numMission = 0;
		}else{
			numMission = PlayerPrefs.GetInt("numScriptMission", 0);
			Preferences.SetBool("story_mode", true);
		}
	}
}
