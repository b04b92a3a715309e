// Money and kill streaks, vending machines, offers, ads and purchases on the
// example's game scene plus vending machines, a rampage point and the UI prefabs the HUD loads.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraveLio;
using GameEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// StartShop sets these static fields, and the tests read them afterward.
	/// </summary>
	static VendingMachine health, weapon, money;
	static MissionRampagePoint point;

	static void StartShop(int startMoney)
	{
		TestHost.Fresh();
		Npcs.Register();
		// The starting money is stored before StartGame so the game starts with it: 100 here shows
		// as $0000150 after +50.
		PlayerPrefs.SetInt("money", startMoney);
		EngineHost.RegisterAsset("UI/VendingMachineWeapon", EngineHost.Prefab("VMW", go =>
		{
			VendingMachineWeapon w = go.AddComponent<VendingMachineWeapon>();
			// The pistol sells 48 bullets for 100 and the AK47 120 bullets for 300. The window
			// starts with the pistol selected.
			w.items = new[] { Item(go, WeaponID.Pistol, 48, 100), Item(go, WeaponID.AK47, 120, 300) };
			w.groupNoMoney = Add<Transform>(go, "NoMoney").gameObject;
			w.playerMoney = Add<Text>(go, "Money");
			w.weaponIcon = Add<Image>(go, "Icon");
			(w.labelDamage, w.labelСollar, w.labelBullets, w.labelPrice) = (Add<Text>(go, "Damage"), Add<Text>(go, "Clip"), Add<Text>(go, "Bullets"), Add<Text>(go, "Price"));
		}));
		EngineHost.RegisterAsset("UI/VendingMachineAD", EngineHost.Prefab("VMAD", go => go.AddComponent<VendingMachineAD>().playerMoney = Add<Text>(go, "Money")));
		EngineHost.RegisterAsset("UI/FreeWeapon", EngineHost.Prefab("FreeWeapon", go =>
		{
			// FreeWeapon's icon field is written by name through Set.
			Set(go.AddComponent<FreeWeapon>(), "icon", Add<Image>(go, "Icon"));
			go.GetComponent<FreeWeapon>().btnPurchase = Add<Transform>(go, "Purchase").gameObject;
		}));
		EngineHost.RegisterAsset("UI/MinigunAmmo", EngineHost.Prefab("MinigunAmmo", go =>
		{
			OfferMinigunAmmo offer = go.AddComponent<OfferMinigunAmmo>();
			offer.labelPrice = Add<Text>(go, "Price");
			offer.btnPurchase = Add<Transform>(go, "Purchase").gameObject;
		}));
		TestHost.StartGame();

		// Each machine sits at z = 60 × its type value, so no two trigger boxes overlap.
		health = Machine("Health", VendingMachineTypes.Health, "Interactive");
		health.healthRegen = new MinMax(10, 20);
		weapon = Machine("Weapon", VendingMachineTypes.Weapon, "AmmoShop");
		money = Machine("Money", VendingMachineTypes.Money, "Interactive");

		var mode = new GameObject("Rampage").AddComponent<ModeRampage>();
		mode.modeSurvival = GameScene.mode;
		mode.startFrase = new GameObject("StartFrase");
		mode.timerObj = new GameObject("Timer");
		mode.timerText = mode.timerObj.AddComponent<Text>();
		// The point sits at (-60,0,60), away from the machines at x 60 and from the neutral spot
		// WalkTo uses.
		point = new GameObject("RampagePoint").AddComponent<MissionRampagePoint>();
		point.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		point.transform.position = new Vector3(-60, 0, 60);
		EngineHost.Frame();
	}

	static VendingMachine Machine(string name, VendingMachineTypes type, string tag)
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.position = new Vector3(60, 0, 60 * (int)type);
		go.AddComponent<BoxCollider>().isTrigger = true;
		VendingMachine vm = go.AddComponent<VendingMachine>();
		vm.effect = new GameObject(name + "Effect");
		var label = new GameObject(name + "Disabled");
		label.SetActive(false);
		// The type, label and timeout are written through reflection. The 10 s timeout is why
		// machines become available again after 10.1 s.
		Set(vm, "type", type);
		Set(vm, "disableLabel", label);
		Set(vm, "disableTimeout", 10f);
		return vm;
	}

	static VMWItem Item(GameObject go, WeaponID id, int bullets, int price)
	{
		var item = new VMWItem { weapon = id, bullets = bullets, price = price, selectedSprite = new Sprite(), selectedColor = Color.red };
		// The image starts with its own sprite, so selecting the item shows up as a swap to
		// selectedSprite.
		item.image = Add<Image>(go, id + "Image");
		item.image.sprite = new Sprite();
		item.label = Add<Text>(go, id + "Label");
		return item;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		// Every GameObject already has a Transform, so Add<Transform> returns that one instead of
		// adding a second.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
	/// <summary>
	/// Set finds fields of any visibility, instance or static. GetField returns null for an unknown
	/// name, so SetValue then throws.
	/// </summary>
	static void Set(object o, string field, object value) => o.GetType().GetField(field, ANY).SetValue(o, value);
	static bool Disabled(VendingMachine vm) => ((GameObject)vm.GetType().GetField("disableLabel", ANY).GetValue(vm)).activeSelf;
	/// <summary>
	/// The static field is read with a null target, and lastOneShot gives the clip of the last
	/// one-shot sound.
	/// </summary>
	static AudioClip LastSound() => ((AudioSource)typeof(Audio2D).GetField("audio", ANY).GetValue(null)).lastOneShot;
	/// <summary>
	/// Loaded returns a count, so a result of 1 means exactly one copy of the scene is loaded.
	/// </summary>
	static int Loaded(string name) => Enumerable.Range(0, SceneManager.sceneCount).Count(i => SceneManager.GetSceneAt(i).name == name);

	/// <summary>Moves the player into a trigger (or out of all) for a frame.</summary>
	static void WalkTo(Component c)
	{
		// A null or destroyed component sends the player to (0,0,-60), outside every trigger.
		Engine.playerTransfrom.position = c ? c.transform.position : new Vector3(0, 0, -60);
		EngineHost.Frame();
	}

	[Fact]
	public void MoneyChangesAndKillStreaksShowOnTheHudAndPay()
	{
		StartShop(100);
		Engine.Status.ChangeMoney(50);
		Assert.Equal("$0000150", Engine.UI.money.text);
		Assert.Equal("+50", Engine.UI.moneyChange.text);
		Engine.Status.ChangeMoney(30);
		// The change label adds up successive changes, +50 and +30 making +80. The stored money
		// catches up within 0.3 s.
		Assert.Equal("+80", Engine.UI.moneyChange.text);
		EngineHost.Run(0.3f);
		Assert.Equal(180, PlayerPrefs.GetInt("money"));

		// Streaks 2..7 show images 0..4 with sounds 10, 11, 14, 12, 13.
		Image strike = Engine.UI.headshotAnimation.GetComponent<Image>();
		// The first RecordKill starts the streak. Sprite index min(kills - 2, 4) makes kills 6 and
		// 7 share image 4, and the last sound entry repeats for kill 7.
		int[] sounds = { 10, 11, 14, 12, 13, 13 };
		Engine.Status.RecordKill();
		for (int kills = 2; kills <= 7; kills++)
		{
			Engine.Status.RecordKill();
			Assert.Same(Engine.UI.strickSprites[System.Math.Min(kills - 2, 4)], strike.sprite);
			Assert.Same(Engine.Resources.sounds[sounds[kills - 2]], LastSound());
			Assert.Equal("COMBO X" + kills, Engine.UI.killStreak.text);
		}

		// A headshot kill covers the strike image until the headshot animation ends.
		NPCBase npc = Object.Instantiate(Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Aggro, 1).models[0], new Vector3(0, 0, 40), Quaternion.identity);
		// Without respawn the kill pays no respawn reward, so only the streak's pay changes the
		// money.
		npc.canRespawn = false;
		npc.gameObject.SetActive(true);
		EngineHost.Frame();
		npc.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, npc.head.position, 0);
		Assert.Same(Engine.UI.strickSprites[5], strike.sprite);
		EngineHost.Run(1.1f);
		Assert.False(Engine.UI.isActiveHeadShot);
		Assert.Same(Engine.UI.strickSprites[4], strike.sprite);

		EngineHost.Run(5f);
		// After the streak ends it pays its total: 180 + 400 = 580.
		Assert.Equal("TOTAL $400", Engine.UI.killStreak.text);
		Assert.Equal(580, Engine.Status.money);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void MachinesHealSellWeaponsAndPayForAnAd()
	{
		StartShop(400);
		Engine.player.currentHealth = 50;
		WalkTo(health);
		Engine.UI.ClickInteractive();
		// The heal costs 50 (400 to 350) and restores between 10 and 20 from health 50, matching
		// healthRegen.
		Assert.Equal(350, Engine.Status.money);
		Assert.InRange(Engine.player.currentHealth, 60, 70);
		WalkTo(null);

		WalkTo(weapon);
		// Entering the weapon machine opens its window, stops time and hides the machine's effect.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(weapon.effect.activeSelf);
		var window = Object.FindObjectOfType<VendingMachineWeapon>();
		VMWItem pistol = window.items[0], ak = window.items[1];
		Assert.Same(pistol.selectedSprite, pistol.image.sprite);
		window.CallbackClickItem(1);
		Assert.NotSame(pistol.selectedSprite, pistol.image.sprite);
		Assert.Same(ak.selectedSprite, ak.image.sprite);
		Assert.Equal(Color.red, ak.label.color);
		Assert.Equal("AK-47", ak.label.text);
		Assert.Equal("DAMAGE..." + WeaponBalanceParser.list[(int)WeaponID.AK47].damage, window.labelDamage.text);
		Assert.Equal("CLIP...30", window.labelСollar.text);
		Assert.Equal("x120", window.labelBullets.text);
		Assert.Equal("300$", window.labelPrice.text);
		window.CallbackBuy();
		EngineHost.Run(0.5f);
		// Buying the AK47 costs 300, taking 350 to 50, and gives 120 bullets in clip and reserve
		// together.
		Assert.Equal(50, Engine.Status.money);
		Assert.Contains(Engine.player.weapons, w => w.id == WeaponID.AK47 && w.reloadBullets + w.currentAmmo == 120);
		Assert.True(Disabled(weapon));
		Assert.False(window.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		WalkTo(null);
		Assert.True(weapon.effect.activeSelf);

		WalkTo(money);
		Engine.UI.ClickInteractive();
		var adWindow = Object.FindObjectOfType<VendingMachineAD>();
		Assert.Equal("$0000050", adWindow.playerMoney.text);
		adWindow.CallbackAD();
		// The ad pays 700: 50 + 700 = 750.
		Assert.Equal(750, Engine.Status.money);
		Assert.False(adWindow.gameObject.activeSelf);
		Assert.False(money.Available());
		EngineHost.Run(10.1f);
		Assert.True(money.Available());
		// The weapon machine, disabled by the purchase, is enabled again by the same 10 s timeout.
		Assert.False(Disabled(weapon));
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void OffersStopTimeAndTheirAdsGiveHealthWeaponArmorAndAmmo()
	{
		StartShop(0);
		Engine.player.currentArmor = 0;
		// With no armor, 90 direct damage leaves 10 health and opens the health offer with time
		// stopped.
		Engine.player.Damage(90, null, DamageTypes.Direct, Vector3.zero, 0);
		Assert.True(Engine.UI.hpOffer.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Engine.UI.GetHP();
		Assert.Equal(100f, Engine.player.currentHealth);
		Assert.False(Engine.UI.hpOffer.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		Engine.UI.ToggleOffer(Offers.FreeWeapon, true, WeaponID.Minigun);
		EngineHost.Frame();
		var offer = Object.FindObjectOfType<FreeWeapon>();
		Assert.Equal(0f, Time.timeScale);
		offer.Purchase();
		EngineHost.Run(1f);
		// The free minigun comes with 150 bullets. The offer object is destroyed, the point is
		// hidden and the game type becomes Rampage.
		Assert.Contains(Engine.player.weapons, w => w.id == WeaponID.Minigun && w.reloadBullets + w.currentAmmo == 150);
		Assert.True(offer == null);
		Assert.False(point.gameObject.activeSelf);
		Assert.Equal(Game.TypeGame.Rampage, Game.currentTypeGame);

		point.gameObject.SetActive(true);
		WalkTo(point);
		Assert.True(Engine.UI.armorOffer.activeSelf);
		Engine.UI.GetArmor();
		Assert.Equal(100f, Engine.player.currentArmor);
		Assert.False(Engine.UI.armorOffer.activeSelf);
		Engine.player.currentArmor = 0;
		// Closing the armor offer plays an interstitial and still leaves armor at 100.
		Engine.UI.OpenArmorOffer(point);
		Engine.UI.CloseArmorOffer();
		Assert.Contains("[Ads] shown interstitial: Finished", Debug.log);
		Assert.Equal(100f, Engine.player.currentArmor);

		WeaponBase pistol = Engine.player.weapons[0];
		Engine.player.currentWeapon = pistol;
		pistol.currentAmmo = pistol.reloadBullets = 0;
		pistol.Shoot();
		Assert.True(Engine.UI.ammoOffer.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Engine.UI.GetAmmo();
		// An empty pistol's Shoot opens the ammo offer, and its reward totals 34 bullets.
		Assert.Equal(34, pistol.currentAmmo + pistol.reloadBullets);
		Assert.False(Engine.UI.ammoOffer.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void DecliningTheMinigunShowsTheInterstitialAndItsAmmoPurchaseAnswersUnpaid()
	{
		StartShop(0);
		Engine.UI.ToggleOffer(Offers.FreeWeapon, true, WeaponID.Minigun);
		EngineHost.Frame();
		Object.FindObjectOfType<FreeWeapon>().Close(false);
		Assert.Contains("[Ads] shown interstitial: Finished", Debug.log);
		EngineHost.Run(2f);
		WeaponBase minigun = Engine.player.currentWeapon;
		Assert.Equal(WeaponID.Minigun, minigun.id);

		minigun.currentAmmo = minigun.reloadBullets = 0;
		minigun.Shoot();
		Engine.UI.GetAmmo();
		EngineHost.Frame();
		var offer = Object.FindObjectOfType<OfferMinigunAmmo>();
		Assert.Equal(0f, Time.timeScale);
		// The ammo purchase gives nothing and leaves the purchase button showing. Closing marks
		// the minigun iDontNeedAmmo and restarts time.
		offer.Purchase();
		Assert.Equal(0, minigun.currentAmmo + minigun.reloadBullets);
		Assert.True(offer.btnPurchase.activeSelf);
		offer.Close(false);
		EngineHost.Frame();
		Assert.True(offer == null);
		Assert.True(minigun.iDontNeedAmmo);
		Assert.Equal(1f, Time.timeScale);

		// An offer with no interstitial to show closes at once.
		point.gameObject.SetActive(true);
		Engine.UI.ToggleOffer(Offers.FreeWeapon, true, WeaponID.Shotgun);
		EngineHost.Frame();
		var other = Object.FindObjectOfType<FreeWeapon>();
		other.Close(false);
		EngineHost.Frame();
		Assert.True(other == null);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void MachinesRefuseWhatTheMoneyCannotPayAndPayAtOnceWithoutAds()
	{
		StartShop(40);
		WalkTo(health);
		Engine.UI.ClickInteractive();
		// At 40 the heal, which costs 50, is refused with sound 7 and the money is unchanged.
		Assert.Same(Engine.Resources.sounds[7], LastSound());
		Assert.Equal(40, Engine.Status.money);
		WalkTo(null);

		WalkTo(weapon);
		var window = Object.FindObjectOfType<VendingMachineWeapon>();
		// The pistol costs 100, so buying at 40 shows the no-money group and adds no weapon.
		window.CallbackBuy();
		Assert.True(window.groupNoMoney.activeSelf);
		Assert.Equal(2, Engine.player.weapons.Count);
		window.CallbackAD();
		// The window's ad pays 500 (40 + 500 = 540) and hides the no-money group.
		Assert.Equal("$0000540", window.playerMoney.text);
		Assert.False(window.groupNoMoney.activeSelf);
		window.CallbackClose();
		Assert.Equal(1f, Time.timeScale);
		WalkTo(null);

		IAP.adDisabled = true;
		WalkTo(money);
		Engine.UI.ClickInteractive();
		Object.FindObjectOfType<VendingMachineAD>().CallbackAD();
		// With ads disabled the money machine pays 700 at once (540 + 700 = 1240). The one logged
		// ad is the weapon window's.
		Assert.Equal(1240, Engine.Status.money);
		Assert.Single(Debug.log, l => l.StartsWith("[Ads] shown"));
	}

	[Fact]
	public void WithoutInternetEachAdButtonOpensTheNoInternetSceneAndStopsTime()
	{
		StartShop(0);
		Engine.UI.currentWeapon = Engine.player.weapons[0];
		Engine.UI.ToggleOffer(Offers.FreeWeapon, true, WeaponID.Minigun);
		Engine.UI.ToggleVMW(true);
		Engine.UI.ToggleVMAD(true);
		EngineHost.Frame();
		Application.internetReachability = NetworkReachability.NotReachable;
		var buttons = new System.Action[]
		{
			Engine.UI.GetHP, Engine.UI.GetArmor, Engine.UI.GetAmmo, GameScene.game.RewardFullFuel,
			Object.FindObjectOfType<FreeWeapon>().ShowRewardedAd,
			Object.FindObjectOfType<VendingMachineWeapon>().CallbackAD,
			Object.FindObjectOfType<VendingMachineAD>().CallbackAD,
		};
		for (int i = 0; i < buttons.Length; i++)
		{
			// Time is reset before each button, and the scene is unloaded after it, so each check
			// sees only that button's effect.
			Time.timeScale = 1f;
			buttons[i]();
			Assert.True(Loaded("NoInternet") == 1 && Time.timeScale == 0f, "button " + i);
			SceneManager.UnloadSceneAsync("NoInternet");
		}
		Assert.DoesNotContain(Debug.log, l => l.StartsWith("[Ads] shown"));
	}

	[Fact]
	public void ADManagerStartsOnceShowsTheNoticeOnceAndReportsPlayTime()
	{
		TestHost.Fresh();
		EngineHost.RegisterScene("ADNotLoaded", 5, () => new GameObject("Notice").AddComponent<ADNotLoaded>());
		GameScene.Register();
		EngineHost.LoadScene(GameScene.NAME);
		// No ad is ready before the manager's Start.
		Assert.False(ADManager.Show(ADManager.ADTypes.REWARDED_VIDEO, true));
		Assert.False(ADManager.Show(ADManager.ADTypes.INTERSTITIAL, true));
		Assert.Equal(1, Loaded("ADNotLoaded"));
		Time.timeScale = 0f;
		// With time stopped, the notice stays 1.9 s and is gone by 2.1 s.
		EngineHost.Run(1.9f);
		Assert.Equal(1, Loaded("ADNotLoaded"));
		EngineHost.Run(0.2f);
		Assert.Equal(0, Loaded("ADNotLoaded"));
		// A ready ad plays; its result reaches the callback a frame later and time runs again.
		var results = new List<bool>();
		Assert.True(ADManager.Show(ADManager.ADTypes.REWARDED_VIDEO, true, results.Add));
		Assert.Equal(1f, Time.timeScale);
		EngineHost.Frame();
		Assert.True(ADManager.Show(ADManager.ADTypes.INTERSTITIAL, true, results.Add));
		EngineHost.Frame();
		Assert.Equal(new[] { true, true }, results);

		EngineHost.LoadScene(GameScene.NAME);
		// Reloading the scene leaves one ADManager. Play-time reports come every 5 s up to 60,
		// every 10 s up to 120, then at 150 and 180.
		EngineHost.Run(181f);
		Assert.Single(Object.FindObjectsOfType<ADManager>());
		// Each report's value is the text after the last space in its log line.
		var reports = Debug.log.FindAll(l => l.StartsWith("[Analytics] Среднее время в игре: ")).ConvertAll(l => l.Substring(l.LastIndexOf(' ') + 1));
		Assert.Equal(new[] { "5", "10", "15", "20", "25", "30", "35", "40", "45", "50", "55", "60", "70", "80", "90", "100", "110", "120", "150", "180" }, reports);
	}
}
