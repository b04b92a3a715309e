// Hero choice, settings, localized labels and small behaviours.
using System.Collections.Generic;
using System.Linq;
using GameEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SmallTests
{
	/// <summary>
	/// Creates a fresh GameObject and returns the component added to it. SetParent with false keeps
	/// the local transform values, and a null parent leaves the object at the scene root.
	/// </summary>
	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Builds a CharacterSelector with the Image, Button and child Text label it colours, enables
	/// and names. These are filled in inside the scene builder, before the scene's first frame
	/// runs.
	/// </summary>
	static CharacterSelector Selector(int id, string pname)
	{
		CharacterSelector s = Make<CharacterSelector>(pname);
		s.id = id;
		s.pname = pname;
		s.image = s.gameObject.AddComponent<Image>();
		s.button = s.gameObject.AddComponent<Button>();
		s.text = Make<Text>("Label", s.transform);
		return s;
	}

	[Fact]
	public void HeroesUnlockUpToTheOpenIdAndTheClickedHeroPlaysTheNextSession()
	{
		// Without an "openplayerId" preference only hero 0 counts as unlocked. Hero 1 is shown
		// dark gray, cannot be clicked and reads "Locked".
		TestHost.Fresh();
		CharacterSelector sweet = null, trevor = null;
		// The builder runs on every load of "Menu", so the second load replaces sweet and trevor
		// with new selectors.
		EngineHost.RegisterScene("Menu", 0, () => { sweet = Selector(0, "Sweet"); trevor = Selector(1, "Trevor"); });
		EngineHost.LoadScene("Menu");
		EngineHost.Frame();
		Assert.Equal((Color.white, true, "Sweet"), (sweet.image.color, sweet.button.interactable, sweet.text.text));
		Assert.Equal((new Color(0.2f, 0.2f, 0.2f), false, "Locked"), (trevor.image.color, trevor.button.interactable, trevor.text.text));

		// Raising the open id to 1 unlocks ids 0 and 1. The scene is reloaded because the
		// selectors only show the stored value once they are built again.
		PlayerPrefs.SetInt("openplayerId", 1);
		EngineHost.LoadScene("Menu");
		EngineHost.Frame();
		Assert.Equal((Color.white, true, "Trevor"), (trevor.image.color, trevor.button.interactable, trevor.text.text));
		// An inactive selector ignores the click, so the stored playerId stays at its default of
		// 0.
		trevor.gameObject.SetActive(false);
		trevor.button.onClick.Invoke();
		Assert.Equal(0, PlayerPrefs.GetInt("playerId"));
		// Shown again, the selector takes clicks again.
		trevor.gameObject.SetActive(true);
		// The pointer-click path also goes through the button, and now that the selector is active
		// it stores id 1 as the next hero.
		trevor.button.OnPointerClick(new PointerEventData());
		Assert.Equal(1, PlayerPrefs.GetInt("playerId"));

		// Starting the game picks GameScene.players by the stored playerId, here index 1.
		TestHost.StartGame();
		Assert.Same(GameScene.players[1], Engine.player);
	}

	[Fact]
	public void SettingsSceneOpensAndClosesAndSettingsReachCameraAndEnemies()
	{
		TestHost.Fresh();
		// The settings are stored as JSON under "settings". The sensitivities reach the camera,
		// and a difficulty of 1.5 multiplies enemy HP and damage.
		PlayerPrefs.SetString("settings", JsonUtility.ToJson(new SettingsManager.Settings { sensitivity = 2f, sensitivityAIM = 0.8f, difficulty = 1.5f }));
		GameObject panel = null;
		// The settings scene is registered at build index 2 so that the assertion below can tell
		// it apart from the game scene.
		EngineHost.RegisterScene("Settings", 2, () => panel = new GameObject("SettingsPanel"));
		GameScene.Register();
		Npcs.Register();
		EngineHost.LoadScene(GameScene.NAME);
		CharacterData zombie = Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 2);
		GameScene.mode.characters = new[] { zombie };
		// The enemy pool is built from the single zombie before the scene runs. The second of
		// simulated time lets the scene start and apply the stored settings.
		GameScene.mode.CreateEnemiesList();
		EngineHost.Run(1f);
		Assert.Equal((2f, 0.8f), (Engine.cameraScript.mouseSensitivity, Engine.cameraScript.mouseSensitivityAIM));

		GameMenu menu = Make<GameMenu>("Menu");
		// LoadSettings adds the settings scene beside the game scene rather than replacing it, so
		// two scenes are loaded and the menu and the game survive.
		menu.LoadSettings();
		EngineHost.Frame();
		Assert.True(panel && SceneManager.sceneCount == 2 && SceneManager.GetSceneAt(1).buildIndex == 2);
		// CloseSettings unloads that scene, which destroys its panel, while the menu and
		// GameScene.game stay alive.
		menu.CloseSettings();
		EngineHost.Frame();
		Assert.False(panel);
		Assert.True(menu && GameScene.game);

		// Starting a wave spawns the pooled zombie. Its health and attack are the character
		// defaults times the difficulty, for example a default HP of 100 becomes 150.
		Engine.Events.OnTrigger(Triggers.StartGame);
		EngineHost.Run(0.5f);
		NPCBase enemy = GameScene.mode.enemies[EnemyID.Zombie][0];
		Assert.Equal(zombie.defaultHP * 1.5f, enemy.health);
		Assert.Equal(zombie.defaultDamage * 1.5f, enemy.attack);
	}

	[Fact]
	public void LabelsShowTheirTranslationInCaseWithAppendedValuesAndDefaults()
	{
		TestHost.Fresh();
		LocLabel upper = null, plain = null, missing = null;
		LocLabelValue clip = null;
		EngineHost.RegisterScene("Labels", 0, () =>
		{
			// Each label gets a Text on the same object, a ":" suffix and the given letter case.
			LocLabel Label(string key, LocBase.Case textCase)
			{
				Text text = Make<Text>(key);
				LocLabel label = text.gameObject.AddComponent<LocLabel>();
				label.key = key;
				label.additionalText = ":";
				label.textCase = textCase;
				return label;
			}
			upper = Label("Damage", LocBase.Case.Upper);
			plain = Label("NextWave", LocBase.Case.None);
			missing = Label("NoSuchKey", LocBase.Case.Lower);
			// The value label puts a single space between its translated text and the value it is
			// given.
			clip = Make<Text>("Clip").gameObject.AddComponent<LocLabelValue>();
			clip.key = "TextCollar";
			clip.additionalText = " ";
			clip.textCase = LocBase.Case.Upper;
		});
		EngineHost.LoadScene("Labels");
		clip.Value("30");
		Assert.Equal("DAMAGE:", upper.textComponent.text);
		Assert.Equal("Next wave in:", plain.textComponent.text);
		// An unknown key falls back to the key itself, lowered by the label's case and followed by
		// the suffix.
		Assert.Equal("nosuchkey:", missing.textComponent.text);
		// The value "30" is written after the translation and its " " separator.
		Assert.Equal("Clip 30", clip.textComponent.text);
		// Looked up directly, an unknown key returns the default that was passed in.
		Assert.Equal("x", Localization.value("NoSuchKey", "x"));
	}

	[Fact]
	public void HudFadeTransitionCoversInRealTimeAndFadeOutHidesInGameTime()
	{
		TestHost.Fresh();
		TestHost.StartGame();
		bool covered = false;
		// With the time scale at 0 the transition can only advance on unscaled time. Otherwise it
		// would never cover the screen.
		Time.timeScale = 0f;
		// Covering finishes between 1.9 s and 2.1 s of real time: the callback fires and alpha
		// reaches 1. Within a further 2.2 s the overlay has faded back and been deactivated.
		Engine.UI.FadeTransition(0.5f, () => covered = true);
		// Exactly one CanvasGroup exists in the scene, the HUD's fade overlay, so Single must not
		// find a second one.
		CanvasGroup fade = Object.FindObjectsOfType<CanvasGroup>().Single();
		EngineHost.Run(1.9f);
		Assert.False(covered);
		EngineHost.Run(0.2f);
		Assert.True(covered && fade.alpha >= 1f);
		EngineHost.Run(2.2f);
		Assert.False(fade.gameObject.activeSelf);

		Time.timeScale = 1f;
		bool shown = false;
		// With normal time, the overlay is still active at 0.6 s with alpha above 0.7. By 1.0 s
		// the callback has run and the overlay is hidden.
		Engine.UI.FadeOut(0.5f, () => shown = true);
		EngineHost.Run(0.6f);
		Assert.True(fade.gameObject.activeSelf && fade.alpha > 0.7f);
		EngineHost.Run(0.4f);
		Assert.True(shown && !fade.gameObject.activeSelf);
	}

	[Fact]
	public void GarviNixButtonsDebounceAndTintAndTheScrollFixForwards()
	{
		TestHost.Fresh();
		Image image = Make<Image>("Button");
		image.color = Color.red;
		GarviNix.Button button = image.gameObject.AddComponent<GarviNix.Button>();
		int clicks = 0, downs = 0, ups = 0;
		button.OnClick = new UnityEvent();
		button.OnClick.AddListener(() => clicks++);
		var click = new PointerEventData();
		button.OnPointerClick(click);
		// The second click straight after the first is ignored, so only one click is counted while
		// the image is tinted gray.
		button.OnPointerClick(click);
		Assert.Equal((1, Color.gray), (clicks, image.color));
		// After 0.2 s the tint reverts to the image's own red, not to white.
		EngineHost.Run(0.2f);
		Assert.Equal(Color.red, image.color);
		button.OnPointerClick(click);
		EngineHost.Run(0.2f);
		// Of the two later clicks, sent 0.2 s apart, only one counts, which brings the total to 2.
		button.OnPointerClick(click);
		Assert.Equal(2, clicks);

		GarviNix.DownUpButton held = Make<Image>("Fire").gameObject.AddComponent<GarviNix.DownUpButton>();
		held.OnDown = new UnityEvent();
		held.OnUp = new UnityEvent();
		held.OnDown.AddListener(() => downs++);
		held.OnUp.AddListener(() => ups++);
		Image tint = held.GetComponent<Image>();
		// Press tints gray and fires OnDown only. Release fires OnUp and sets white, whatever the
		// image showed before.
		held.OnPointerDown(click);
		Assert.Equal((1, 0, Color.gray), (downs, ups, tint.color));
		held.OnPointerUp(click);
		Assert.Equal((1, 1, Color.white), (downs, ups, tint.color));

		ScrollRect list = Make<ScrollRect>("List");
		list.content = new GameObject("Content").transform;
		FixScrollRect item = Make<FixScrollRect>("Item", list.content);
		item.MainScroll = list;
		// The item forwards its drag and scroll events to MainScroll. The content ends at y 20
		// after a drag of 30, a second drag sent after OnEndDrag, and a scroll of 10.
		item.OnBeginDrag(click);
		item.OnDrag(new PointerEventData { delta = new Vector2(0, 30) });
		item.OnEndDrag(click);
		item.OnDrag(new PointerEventData { delta = new Vector2(0, 30) });
		item.OnScroll(new PointerEventData { scrollDelta = new Vector2(0, 10) });
		Assert.Equal(new Vector3(0, 20, 0), list.content.localPosition);
	}

	[Fact]
	public void RestartReloadsTheGameScene()
	{
		TestHost.Fresh();
		TestHost.StartGame();
		Game first = GameScene.game;
		// clickRestart reloads the game scene. After a second the old Game reads as destroyed, a
		// new one holds an active player, and nothing was logged as an error.
		Make<evUIGame>("Pause").clickRestart();
		EngineHost.Run(1f);
		Assert.False(first);
		Assert.True(GameScene.game && Engine.player && Engine.player.gameObject.activeSelf);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TimedObjectsLoopTheirTweensScheduleTheSirenAndExpire()
	{
		TestHost.Fresh();
		var alert = new GameObject("Alert");
		// The alert stays inactive until mainObj, img, endColor and duration are set, so the tween
		// sees them when it is enabled.
		alert.SetActive(false);
		TwenColor blink = alert.AddComponent<TwenColor>();
		blink.mainObj = alert;
		blink.img = Make<Text>("Text", alert.transform);
		blink.img.color = Color.white;
		blink.endColor = new Color(0, 0, 0);
		blink.duration = 1f;
		alert.SetActive(true);
		MarkSc mark = Make<MarkSc>("Mark");
		AudioSource siren = Make<AudioSource>("Siren");
		siren.clip = new AudioClip { length = 10f };
		// The clip length is set because the siren plays that clip. The MinMax gives its delay
		// range in seconds.
		siren.gameObject.AddComponent<Sirena>().time = new MinMax(3, 4);
		DeSpawning smoke = Make<DeSpawning>("Smoke");
		DestroyBullets shell = Make<DestroyBullets>("Shell");
		ItemAmmo ammo = Make<ItemAmmo>("Ammo");
		ItemArmor armor = Make<ItemArmor>("Armor");

		Time.timeScale = 0f;
		EngineHost.Run(1.5f);
		// 1.5 s into a 1 s tween from white to black, red is 0.5. This shows the tween keeps
		// running past its duration and advances while the time scale is 0.
		Assert.Equal(0.5f, blink.img.color.r, 2);
		Time.timeScale = 1f;
		EngineHost.Run(0.9f);
		Assert.False(siren.isPlaying);
		// The smoke and the shell are still present after 0.9 s of normal time and gone 0.2 s
		// later: the smoke is deactivated and the shell destroyed.
		Assert.True(smoke.gameObject.activeSelf && shell);
		EngineHost.Run(0.2f);
		Assert.False(smoke.gameObject.activeSelf);
		Assert.False(shell);
		EngineHost.Run(1.5f);
		// The siren was silent at the earlier check and has started by this one.
		Assert.True(siren.isPlaying);
		EngineHost.Run(1.9f);
		Assert.True(blink.gameObject.activeSelf);
		// The mark's local height stays between 1.3 and 1.5 while it moves.
		Assert.InRange(mark.transform.localPosition.y, 1.3f, 1.5f);
		EngineHost.Run(0.6f);
		// The alert deactivates itself within another 0.6 s.
		Assert.False(blink.gameObject.activeSelf);
		EngineHost.Run(24.8f);
		Assert.True(ammo && armor);
		EngineHost.Run(0.3f);
		// The ammo and armor pickups survive 24.8 s more and are destroyed within a further 0.3 s.
		Assert.False(ammo || armor);
	}

	[Fact]
	public void PoolPlaysInTurnAndFilesPreferencesAndExtensionsKeepTheirRules()
	{
		TestHost.Fresh();
		Npcs.Register();
		ParticleSystem effect = EngineHost.Prefab("Blood", go => go.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
		Transform parent = AldaNia.PoolManager.instance;
		int first = parent.childCount;
		// A pool of 2 adds two instances under PoolManager.instance, after its existing children.
		// The plays reuse them in turn, so the third play at x 3 moves the first instance and the
		// second keeps x 2.
		var pool = new AldaNia.PoolEffects(effect, 2);
		foreach (float x in new[] { 1f, 2f, 3f }) pool.Play(new Vector3(x, 0, 0));
		Transform a = parent.GetChild(first), b = parent.GetChild(first + 1);
		Assert.Equal((3f, 2f), (a.position.x, b.position.x));
		Assert.True(a.GetComponent<ParticleSystem>().isPlaying && b.GetComponent<ParticleSystem>().isPlaying);

		var sprite = new Sprite();
		EngineHost.RegisterAsset("Small/Icon", sprite);
		// Files returns the first object loaded for a path. A later registration under the same
		// path does not replace it.
		Assert.Same(sprite, Files.GetObject<Sprite>("Small/Icon"));
		EngineHost.RegisterAsset("Small/Icon", new Sprite());
		Assert.Same(sprite, Files.GetObject<Sprite>("Small/Icon"));

		PlayerPrefs.SetInt("flag", 2);
		// GetBool is true only for a stored 1, so 2 and a missing key both read false. SetBool
		// stores 1.
		Assert.False(Preferences.GetBool("flag") || Preferences.GetBool("missing"));
		Preferences.SetBool("flag", true);
		Assert.True(PlayerPrefs.GetInt("flag") == 1 && Preferences.GetBool("flag"));

		int[] numbers = { 1, 2, 3 };
		var orders = new HashSet<string>();
		var picks = new HashSet<int>();
		// 200 shuffles of three numbers are expected to give all 6 orders, and 200 picks all 3
		// values. The chance that a correct implementation misses one is negligible.
		for (int i = 0; i < 200; i++)
		{
			int[] copy = (int[])numbers.Clone();
			copy.Shuffle();
			orders.Add(string.Join(",", copy));
			picks.Add(numbers.Random());
		}
		Assert.Equal(6, orders.Count);
		Assert.Equal(3, picks.Count);
		// Normalize maps a value onto 0..1 across the range and clamps it. Here 15 gives 0.5, 25
		// gives 1 and 5 gives 0.
		Assert.Equal((0.5f, 1f, 0f), (15f.Normalize(10, 20), 25f.Normalize(10, 20), 5f.Normalize(10, 20)));
	}
}
