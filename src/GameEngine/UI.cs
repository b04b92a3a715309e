/*
 * Drives the in-game HUD: it wires the weapon and vehicle buttons, shows kill-streak and headshot
 * pop-ups, runs full-screen fades, and opens the low-ammo, low-HP, armor and vending machine
 * panels. Several panels pause the game by setting Time.timeScale to 0, and their close paths set
 * it back to 1. The HP and armor offers go through Unity Ads: ShowRewardedAd picks a result
 * callback, and that callback grants the reward and closes the offer. The armor path needs
 * OpenArmorOffer to have stored a mission point before any reward is granted.
 */
using System.Collections;
using System.Collections.Generic;
using TouchControlsKit;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace GameEngine
{
	public class UI : MonoBehaviour
	{
		public Canvas			mainCanvas;
		public GarviNix.ClickHandler	changeWeapon;
		public GarviNix.ClickHandler	inVehicle;
		public Text				currentWave;
		public Text				recordWave;
		public Text				money;
		public Text				moneyChange;
		public Animation		moneyChangeAnimation;
		public Text				killStreak;
		public Animation		killStreakAnimation;
		public Animation 		headshotAnimation;
		public List<Sprite>		strickSprites;
		
		[SerializeField]
		private CanvasGroup fade;
		
		public TCKTouchpad	rotation;

		[SerializeField]
		private GameObject offerLowAmmo;
	
		[SerializeField]
		private GameObject offerLowHP;

		[SerializeField]
		private Text lowAmmoAD;

		[SerializeField]
		private Text lowAmmoText;
		
		[SerializeField]
		private GameObject dialogNeedInternet;

		[SerializeField]
		private GameObject interactive;

		private GameObject VMW;
		private GameObject VMAD;

		[HideInInspector]
		public IGameWindow currentWindow;

		public GameObject hpOffer;
		public GameObject armorOffer;
		public GameObject ammoOffer;

		public bool		hpRegen,
			needAmmo;

		public WeaponBase currentWeapon;
		private MissionRampagePoint currentMissionRamapagePoint;

		public GameObject wavePanel;

		public GameObject alertPanel;
		
		public void Start()
		{
			// Engine.player is read when the button is clicked, not here, so the listeners act on
			// whichever player exists at that moment.
			changeWeapon.OnClick.AddListener(delegate
			{
				Engine.player.ChangeWeapon();
			});
			inVehicle.OnClick.AddListener(delegate
			{
				Engine.player.GetComponent<DriveVehicle>().UIEventGoToVehicle();
			});
		}
		
		public void HideGameWindow()
		{
			if(currentWindow == null) return;
			currentWindow.Hide();
			currentWindow = null;
		}
		
		public bool iNeedResult = false;
		
		/// <summary>
		/// With isActive true, num and numSound are ignored: the streak count in
		/// Engine.Status.killStreak picks the image through CheckUI, which calls ChangeStrikeImage
		/// on Engine.UI with isActive false. While isActiveHeadShot is set, no pop-up is shown.
		/// </summary>
		public void ChangeStrikeImage(int num, int numSound, bool isActive = false)
		{

			if (isActive)
			{
				CheckUI(Engine.Status.killStreak);
			}
			else
			{
				if (!isActiveHeadShot)
				{
					headshotAnimation.gameObject.GetComponent<Image>().sprite = strickSprites[num];
					
					headshotAnimation.Play();
					Audio2D.Play(Engine.Resources.sounds[numSound], 1.75f);
					currentNumSprite = num;
					currentNumAudio = numSound;
				}
			}
		}

		private void CheckUI(int killStreak)
		{
			// Streaks of 0 and 1 show nothing, and 2 to 5 each map to their own sprite and sound
			// index. Any other value, such as 7 or a negative count, falls to the default of
			// sprite 4 and sound 13.
			switch (killStreak)
			{
				case 0: 
					break;
				case 1:break;
				case 2:
					Engine.UI.ChangeStrikeImage(0, 10);
					break;
				case 3:
					Engine.UI.ChangeStrikeImage(1, 11);
					break;
				case 4:
					Engine.UI.ChangeStrikeImage(2, 14);
					break;
				case 5:
					Engine.UI.ChangeStrikeImage(3, 12);
					break;
				default:
					Engine.UI.ChangeStrikeImage(4, 13);
					break;
			}
		}

		public void OpenAlertPanel()
		{
			alertPanel.SetActive(true);
		}
		
		public bool isActiveHeadShot = false;
		
		public int currentNumSprite = 0;
		public int currentNumAudio = 0;
		
		/// <summary>
		/// Uses unscaled time so the fade runs even while Time.timeScale is 0. Alpha rises by speed
		/// per second: the default 0.5 takes about 2 seconds to reach 1, and a speed of 0 or less
		/// never leaves the first loop. The callback runs while the screen is fully covered. After
		/// half a real second the fade drops only to 0.2, and then the overlay is hidden.
		/// </summary>
		private IEnumerator FadeProcess(float speed, System.Action callback)
		{
			while(fade.alpha < 1f)
			{
				fade.alpha += speed * Time.unscaledDeltaTime;
				yield return null;
			}

			if(callback != null)
				callback();

			float delay = Time.realtimeSinceStartup + 0.5f;
			while(Time.realtimeSinceStartup < delay) yield return null;

			while(fade.alpha > 0.2f)
			{
				fade.alpha -= speed* Time.unscaledDeltaTime;
				yield return null;
			}
			fade.gameObject.SetActive(false);
		}
		
		public void FadeTransition(float speed = 0.5f, System.Action callback = null)
		{
			// Alpha is reset before activation so the overlay starts clear and not at a value left
			// from an earlier fade.
			fade.alpha = 0f;
			fade.gameObject.SetActive(true);
			StartCoroutine(FadeProcess(speed, callback));
		}
		
		/// <summary>
		/// Unlike FadeProcess, this uses scaled time, so with Time.timeScale at 0 neither the delay
		/// nor the fade advances. Falling from alpha 1 at 2.5 per second, it reaches 0.2 after
		/// about 0.32 seconds. The callback runs only after the overlay is hidden.
		/// </summary>
		private IEnumerator FadeOutProcess(float delay, System.Action callback, bool gc)
		{
			float needTime= Time.time + delay;
			while(Time.time < needTime) yield return null;
			if (gc)
			{
				// Forces a garbage collection after the delay, while the overlay set to full alpha
				// in FadeOut still covers the screen.
				Utils.OptimizeMemory();
			}
			while(fade.alpha > 0.2f)
			{
				fade.alpha -= 2.5f * Time.deltaTime;
				yield return null;
			}
			fade.gameObject.SetActive(false);
			if(callback !=null)
				callback();
		}
		
		public void FadeOut(float delay = 0.5f, System.Action callback = null, bool gc = false)
		{
			fade.alpha = 1f;
			fade.gameObject.SetActive(true);
			StartCoroutine(FadeOutProcess(delay, callback, gc));
		}

		/// <summary>
		/// FreeWeapon and MinigunAmmo ignore value and instantiate a fresh copy of the prefab at
		/// UI/ plus the enum name on each call; FreeWeapon also needs data[0] to be a boxed
		/// WeaponID. LowAmmo and LowHP only toggle existing panels.
		/// </summary>
		public void ToggleOffer(Offers id, bool value, params object[] data)
		{
			switch (id)
			{
				case Offers.FreeWeapon:
					FreeWeapon freeWeapon = Object.Instantiate(Files.GetObject<FreeWeapon>("UI/" + id), mainCanvas.transform);
					freeWeapon.id = (WeaponID)data[0];
					freeWeapon.gameObject.SetActive(true);
					break;
				
				case Offers.MinigunAmmo:
					Object.Instantiate(Files.GetObject<GameObject>("UI/" + id), mainCanvas.transform);
					break;
				
				case Offers.LowAmmo:
					if (offerLowAmmo.activeSelf != value) 
						offerLowAmmo.SetActive(value);
					if (value)
					{
						// A string in data[0] replaces the ad label with that text, and with no
						// data the ad label is shown. Hiding the panel leaves both labels as they
						// were.
						if (data.Length > 0)
						{
							lowAmmoAD.gameObject.SetActive(false);
							lowAmmoText.text = (string) data[0];
							lowAmmoText.gameObject.SetActive(true);
						}
						else
						{
							lowAmmoAD.gameObject.SetActive(true);
							lowAmmoText.gameObject.SetActive(false);
						}
					}

					break;
				
				case Offers.LowHP:
					if (offerLowHP.activeSelf != value)
						offerLowHP.SetActive(value);
					break;
				
				default:
					break;
			}
		}

		public void ToggleInteractive(bool value)
		{
			interactive.SetActive(value);
		}

		public void ClickInteractive()
		{
			Engine.player.UseInteractive();
		}

		public void ToggleVMAD(bool value, bool hideButton = false)
		{
			if (value)
			{
				// The prefab is loaded and instantiated on first show and then reused; hiding only
				// deactivates it.
				if (VMAD == null)	
					VMAD = Instantiate<GameObject>(UnityEngine.Resources.Load<GameObject>("UI/VendingMachineAD"), mainCanvas.transform);
				VMAD.SetActive(value);
			}
			else
			{
				if (VMAD != null && VMAD.activeSelf)
				{
					VMAD.SetActive(value);
					// hideButton also hides the interactive button, but only when the panel was
					// visible.
					if(hideButton)
						ToggleInteractive(value);
				}
			}
		}
		
		public void ToggleVMW(bool value)
		{
			if (value)
			{
				if (VMW == null)	
					VMW = Instantiate<GameObject>(UnityEngine.Resources.Load<GameObject>("UI/VendingMachineWeapon"), mainCanvas.transform);
				VMW.SetActive(value);
				Time.timeScale = 0;	
			}
			else
			{
				// Time is resumed only if the panel was visible, so hiding a panel that was never
				// opened leaves Time.timeScale as it is.
				if (VMW != null && VMW.activeSelf)
				{
					VMW.SetActive(value);
					Time.timeScale = 1;
				}
			}
		}

		public void OpenHPOffer()
		{
			// The offer shows only while hpRegen is false. CloseHPOffer sets it, and only a
			// finished ad clears it again.
			if(!hpRegen)
			{
				hpOffer.SetActive(true);
				AppMetrica.Instance.ReportEvent("Показан оффер на аптечку");
				Time.timeScale = 0;
			}
		}

		public void CloseHPOffer()
		{
			hpOffer.SetActive(false);
			if(!hpRegen)
				AppMetrica.Instance.ReportEvent("Закрыт оффер на аптечку");
			Time.timeScale = 1;
			// Set after the check above, so the close event is reported only while hpRegen was
			// still false, and OpenHPOffer will not show the offer again.
			hpRegen = true;
		}
		
		public void GetHP()
		{
			ShowRewardedAd(0);
		}

		public void ShowRewardedAd(int num)
		{
			// The game is paused before any check, and neither the no-internet return nor the
			// not-ready case changes it back here. num 0 sends the result to the HP handler, 1 to
			// the armor handler, and any other value shows nothing.
			Time.timeScale = 0;
			if (!DraveLio.ADManager.InternetAvailable(false))
			{
				DraveLio.ADManager.ShowNOInternetConnectionON();
				return;
			}
			
			if (Advertisement.IsReady("rewardedVideo"))
			{
				switch (num)
				{
					case 0:
						var options = new ShowOptions { resultCallback = HandleShowResult };
						Advertisement.Show("rewardedVideo", options);
						break;
					
					case  1:
						var options2 = new ShowOptions { resultCallback = HandleShowResultArmor };
						Advertisement.Show("rewardedVideo", options2);
						break;
					
					default:
						break;
				}
			}
			
		}

		private void HandleShowResult(ShowResult result)
		{
			switch (result)
			{
				case ShowResult.Finished:
					// Heals by the player's health value and closes the offer, then clears the
					// hpRegen flag that CloseHPOffer just set, so the HP offer can appear again
					// after a watched ad. Skipped or failed results do nothing.
					Engine.player.HealthRegen((int) Engine.player.health);
					AppMetrica.Instance.ReportEvent("Принят оффер на аптечку");
					CloseHPOffer();
					hpRegen = false;
					break;
			}
		}
		
		private void HandleShowResultArmor(ShowResult result)
		{
			switch (result)
			{
				// Finished and skipped ads both grant the armor; a failed ad leaves the offer
				// open.
				case ShowResult.Finished:
					ShowResultArmor();
					break;
				case ShowResult.Skipped:
					ShowResultArmor();
					break;
			}
		}

		public void OpenArmorOffer(MissionRampagePoint mrp)
		{
			// The point is stored even when no offer is needed, since ShowResultArmor later starts
			// its mission.
			currentMissionRamapagePoint = mrp;
			if (Engine.player.currentArmor < Engine.player.armor)
			{
				armorOffer.SetActive(true);
			}
			else
			{
				mrp.StartMission();
			}
		}

		public void CloseArmorOffer()
		{
			// Declining still grants the armor. If an interstitial is ready it is shown first, and
			// its finished or skipped result goes through the same armor handler.
			if (Advertisement.IsReady("interstitial"))
			{
				var options = new ShowOptions {resultCallback = HandleShowResultArmor};
				Advertisement.Show("interstitial", options);
			}
			else
			{
				ShowResultArmor();
			}
		}
		
		private void ShowResultArmor()
		{
			// Depends on OpenArmorOffer having stored the mission point: it adds 100 armor, starts
			// that mission, hides the offer and resumes time.
			Engine.player.AddArmor(100);
			currentMissionRamapagePoint.StartMission();
			armorOffer.SetActive(false);
			
			Time.timeScale = 1;
		}

		public void GetArmor()
		{
			ShowRewardedAd(1);
		}

		public void CloseAmmoOffer(bool isGet)
		{
			// Taking the offer clears the weapon's iDontNeedAmmo flag and declining sets it;
			// currentWeapon must be assigned first.
			if (isGet)
			{
				currentWeapon.iDontNeedAmmo = false;
			}
			else
			{
				currentWeapon.iDontNeedAmmo = true;
			}
			ammoOffer.SetActive(false);
			
			Time.timeScale = 1;
		}
		
		public void GetAmmo()
		{
			CloseAmmoOffer(true);
			// Runs after the offer is closed and time is resumed.
			Engine.Status.OfferLowAmmo();
		}
	}
}
