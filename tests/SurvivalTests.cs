// Survival waves from Triggers.StartGame and MissionWavePoint, and the game's config data.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using GameEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Resources = UnityEngine.Resources;

public class SurvivalTests
{
	/// <summary>The game scene with the survival mode's enemy pools, a city-wide ground and the minigun offer.</summary>
	static ModeSurvival Survival(params CharacterData[] characters)
	{
		GameScene.Register();
		Npcs.Register();
		// The minigun offer prefab is registered under "UI/FreeWeapon". Its private icon field is
		// set through reflection so that the offer has an Image to fill when it opens.
		EngineHost.RegisterAsset("UI/FreeWeapon", EngineHost.Prefab("FreeWeapon", go =>
		{
			FreeWeapon offer = go.AddComponent<FreeWeapon>();
			offer.btnPurchase = new GameObject("Purchase");
			offer.btnPurchase.transform.SetParent(go.transform, false);
			typeof(FreeWeapon).GetField("icon", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(offer, offer.btnPurchase.AddComponent<Image>());
		}));
		EngineHost.LoadScene(GameScene.NAME);
		// A 1000 by 1000 ground keeps spawns 20 away from the player on the ground, which the wave
		// test checks through a y of 0.
		Object.FindObjectsOfType<BoxCollider>().First(c => c.name == "Ground").size = new Vector3(1000, 1, 1000);
		ModeSurvival mode = GameScene.mode;
		mode.characters = characters;
		// The enemy pools are built from the given characters before the scene's first second
		// runs.
		mode.CreateEnemiesList();
		EngineHost.Run(1f);
		// The zombies may not wound the player into the low-HP offer, which pauses the game.
		Engine.player.Immortality(100);
		return mode;
	}

	/// <summary>
	/// Dropping y makes the distance checks horizontal only.
	/// </summary>
	static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

	[Fact]
	public void StartGameRunsWavesThatPlaceScaleRespawnAndPay()
	{
		TestHost.Fresh();
		// Only difficulty is given, and 2 doubles zombie health and attack.
		PlayerPrefs.SetString("settings", "{\"difficulty\":2}");
		ModeSurvival mode = Survival(Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 3));
		var zombies = mode.enemies[EnemyID.Zombie];
		Engine.Events.OnTrigger(Triggers.StartGame);
		EngineHost.Frame();

		Assert.Equal("WAVE 1", Engine.UI.currentWave.text);
		Assert.False(Engine.UI.recordWave.gameObject.activeSelf);
		// Wave 1 asks for 5 enemies. Every placed zombie is active, on the ground, exactly 20 from
		// the player and at 220 × 2 HP.
		Assert.Equal(5, Engine.Status.enemiesCount);
		Vector3 player = Engine.playerTransfrom.position;
		foreach (NPCBase z in zombies)
		{
			Assert.True(z.gameObject.activeSelf);
			Assert.Equal(0f, z.transform.position.y, 3);
			Assert.Equal(20f, (Flat(z.transform.position) - Flat(player)).magnitude, 2);
			Assert.Equal(220f * 2f, z.health);
		}

		// Wave 1 asks for 5 zombies and 3 are placed: two deaths respawn, the third is hidden.
		zombies[0].Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		EngineHost.Run(3f);
		// The kill pays the zombie's reward of 150, and within 3 s the same zombie is active and
		// alive again.
		Assert.Equal(150, Engine.Status.money);
		Assert.True(zombies[0].gameObject.activeSelf && !zombies[0].dead);
		foreach (int i in new[] { 1, 2 })
		{
			zombies[i].Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
			EngineHost.Run(3f);
		}
		// The second death also respawns, covering the 5 asked for (3 placed plus 2 respawns), so
		// the third dead zombie stays hidden.
		Assert.False(zombies[1].dead);
		Assert.False(zombies[2].gameObject.activeSelf);
		EngineHost.Run(6f);

		// The player enters the wave point: wave 1's bonus, then the countdown, then wave 2.
		int money = Engine.Status.money;
		var point = new GameObject("WavePoint");
		// The point sits 80 away, and the player is moved into its trigger after the point has had
		// a frame to start.
		point.transform.position = new Vector3(0, 0, 80);
		point.AddComponent<BoxCollider>().isTrigger = true;
		point.AddComponent<MissionWavePoint>();
		EngineHost.Frame();
		Engine.playerTransfrom.position = point.transform.position;
		EngineHost.Run(0.5f);
		Assert.Equal("WAVE 2", Engine.UI.currentWave.text);
		// Entering the point pays wave 1's bonus of 100, moves the HUD to wave 2 and shows the
		// countdown message.
		Assert.Equal(money + 100, Engine.Status.money);
		Assert.Equal("Next wave in", Links.eventsManager.countdownMessage.text);
		// Once the countdown ends wave 2 asks for 6 enemies and reuses the hidden zombie with the
		// wave's multipliers: 220 × 2 × 1.1 = 484 HP, 9 × 2 × 1.05 = 18.9 attack and 150 × 1.1 =
		// 165 reward.
		EngineHost.Run(10f);
		Assert.False(Links.eventsManager.countdownTime.gameObject.activeSelf);
		Assert.Equal(6, Engine.Status.enemiesCount);
		Assert.True(zombies[2].gameObject.activeSelf);
		Assert.Equal(220f * 2f * 1.1f, zombies[2].health, 3);
		Assert.Equal(9f * 2f * 1.05f, zombies[2].attack, 3);
		Assert.Equal(150f * 1.1f, zombies[2].reward, 3);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void NextWavesPayEveryBonusTypeOpenTheOffersAndRespawnCivilians()
	{
		TestHost.Fresh();
		CharacterData civilian = Npcs.Character(EnemyID.Civilian, NPCBase.BehaviorType.Civilian, 1);
		civilian.name = "Citizen";
		ModeSurvival mode = Survival(Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 2),
			Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Static, 1), civilian);
		Engine.Events.OnTrigger(Triggers.StartGame);
		EngineHost.Frame();
		PlayerBase player = Engine.player;
		// With health at 50, the wave 3 medkit's effect shows up as 75.
		player.currentHealth = 50;

		mode.NextWave();                   // wave 1's money
		mode.NextWave();                   // wave 2's money and pistol ammo; wave 3 opens the minigun offer
		EngineHost.Run(0.2f);
		// The minigun offer pauses the game by setting the time scale to 0, so the test resets it
		// before calling further waves.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(WeaponID.Minigun, Object.FindObjectOfType<FreeWeapon>().id);
		Time.timeScale = 1f;
		mode.NextWave();                   // wave 3's money and medkit; wave 4 loads the rate box
		mode.NextWave();                   // wave 4's money, AK47 ammo and a grenade
		EngineHost.Run(0.2f);
		Assert.Equal("WAVE 5", Engine.UI.currentWave.text);
		// Each wave's money bonus adds up: 100 + 150 + 200 + 250 = 700.
		Assert.Equal(100 + 150 + 200 + 250, Engine.Status.money);
		Assert.Equal(75f, player.currentHealth);
		// The 40 pistol rounds from wave 2 are added on top of the pistol's starting reload count.
		Assert.Equal(48 - 17 + 40, player.weapons.Find(w => w.id == WeaponID.Pistol).reloadBullets);
		Assert.Equal(50 - 30, player.weapons.Find(w => w.id == WeaponID.AK47).reloadBullets);
		Assert.Contains(player.weapons, w => w.id == WeaponID.Grenade);
		// The rate box is loaded as an extra scene named HUDRatebox beside the game scene.
		Assert.Contains(Enumerable.Range(0, SceneManager.sceneCount), i => SceneManager.GetSceneAt(i).name == "HUDRatebox");

		// A dead civilian comes back in the city; a static enemy is hidden.
		Game.isCity = true;
		// Game.isCity is static, so it is reset in finally to keep it from leaking into other
		// tests.
		try
		{
			NPCBase citizen = mode.civilans[0], guard = mode.enemies[EnemyID.Gangster][0];
			citizen.gameObject.SetActive(true);
			guard.gameObject.SetActive(true);
			int humans = AIContoller.manager.currentHumans;
			mode.EnemyDeath(citizen);
			mode.EnemyDeath(guard);
			EngineHost.Frame();
			// The civilian's return raises the AI manager's human count by one and moves it away
			// from the origin.
			Assert.Equal(humans + 1, AIContoller.manager.currentHumans);
			Assert.NotEqual(Vector3.zero, citizen.transform.position);
			Assert.False(guard.gameObject.activeSelf);
		}
		finally { Game.isCity = false; }
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TheSecondHeroStartsAtWaveSevenAndTheLastWaveRepeats()
	{
		TestHost.Fresh();
		// Hero 1 starts at wave 7, which is also shown as the record, in white.
		PlayerPrefs.SetInt("playerId", 1);
		ModeSurvival mode = Survival(Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 1),
			Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Aggro, 1));
		Engine.Events.OnTrigger(Triggers.StartGame);
		EngineHost.Frame();
		Assert.Equal("WAVE 7", Engine.UI.currentWave.text);
		Assert.Equal("RECORD 7", Engine.UI.recordWave.text);
		Assert.Equal(Color.white, Engine.UI.recordWave.color);

		mode.NextWave();
		Assert.Equal("WAVE 8", Engine.UI.currentWave.text);
		// Going past the record turns both the wave and the record label red.
		Assert.Equal(Color.red, Engine.UI.currentWave.color);
		Assert.Equal(Color.red, Engine.UI.recordWave.color);

		while (mode.numberWave < ModeDataSurvival.waves.Count + 2) mode.NextWave();
		Assert.Equal("WAVE 22", Engine.UI.currentWave.text);
		Assert.Same(ModeDataSurvival.waves[ModeDataSurvival.waves.Count - 1], mode.wave);
	}

	[Fact]
	public void TheShippedConfigParsesOnceIntoWeaponsWavesAndRampages()
	{
		TestHost.Fresh();
		// The scene is loaded a second time so the check below shows the config is not parsed
		// again and the waves are not doubled.
		TestHost.StartGame(0.1f);
		EngineHost.LoadScene(GameScene.NAME);
		EngineHost.Frame();
		XElement config = XDocument.Parse(Resources.Load<TextAsset>("Config").text).Root;

		// The waves, in file order, each loaded once however often the scene loads.
		var waves = config.Element("modes").Elements("wave").ToList();
		Assert.True(waves.Count >= 17);
		// One WaveInfo is kept per <wave> element, in file order.
		Assert.Equal(waves.Count, ModeDataSurvival.waves.Count);
		ModeDataSurvival.WaveInfo second = ModeDataSurvival.waves[1];
		Assert.Equal(2, second.id);
		Assert.Equal(1.1f, second.hpMultiplicator);
		Assert.Equal("NextWave", second.specialMessageID);
		Assert.Equal(6, second.balance[EnemyID.Zombie]);
		var ammo = second.bonuses.Single(b => b.type == Types.RewardType.Ammo);
		Assert.Equal((WeaponID.Pistol, 40), ((WeaponID)ammo.data, ammo.count));
		// The second wave's rampage bonuses are 400, 80 and 1, in that order.
		Assert.Equal(new[] { 400, 80, 1 }, second.bonusesRampage.Select(b => b.count));
		Assert.Equal(config.Element("modes").Elements("rampage").Count(), ModeDataRampage.rampages.Count);
		Assert.Equal(500, ModeDataRampage.rampages[0].bonuses[0].count);

		// Weapon balance by WeaponID, kept from the first load; labels and clip sizes from Database.
		foreach (WeaponID id in Enum.GetValues(typeof(WeaponID)))
		{
			// Each WeaponID needs exactly one <item> with that id. Database entries sit at the
			// index of their id, so casting the id to int finds them.
			XElement item = config.Elements("item").Single(e => (string)e.Attribute("id") == id.ToString());
			Assert.Equal((float)item.Element("damage"), WeaponBalanceParser.list[(int)id].damage);
			Assert.Equal(id, Database.weapons[(int)id].id);
		}
		// A later Load does not overwrite the balance from the first load, so the AK47 keeps its
		// 35 damage.
		WeaponBalanceParser.Load("<?xml version=\"1.0\"?><config><item id=\"AK47\"><damage>1</damage><recoil>1</recoil></item></config>");
		Assert.Equal(35f, WeaponBalanceParser.list[(int)WeaponID.AK47].damage);
		Assert.Equal(("AK-47", 30), (Database.weapons[(int)WeaponID.AK47].label, Database.weapons[(int)WeaponID.AK47].collarSize));

		// A wave naming one zombie type twice is refused.
		Assert.Throws<ArgumentException>(() => ModeDataSurvival.Load("<?xml version=\"1.0\"?><config><modes><wave id=\"1\">"
			+ "<hpMultiplicator>1</hpMultiplicator><damageMultiplicator>1</damageMultiplicator><lootMultiplicator>1</lootMultiplicator>"
			+ "<nextWaveTimeout>1</nextWaveTimeout><specialMessageID>NextWave</specialMessageID>"
			+ "<balance><zombie type=\"Zombie\" count=\"1\"/><zombie type=\"Zombie\" count=\"2\"/></balance></wave></modes></config>"));
		Assert.Equal(waves.Count, ModeDataSurvival.waves.Count);

		// Decimals are read with a dot on a device whose culture writes a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under a culture that writes decimals with a comma, "1.5" must still parse as 1.5. The
		// culture is restored before asserting.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		ModeDataSurvival.Load("<?xml version=\"1.0\"?><config><modes><wave id=\"1\"><hpMultiplicator>1.5</hpMultiplicator>"
			+ "<damageMultiplicator>1</damageMultiplicator><lootMultiplicator>1</lootMultiplicator><nextWaveTimeout>1</nextWaveTimeout>"
			+ "<specialMessageID>NextWave</specialMessageID></wave></modes></config>");
		CultureInfo.CurrentCulture = culture;
		// A successful Load appends its wave after the existing ones. The test removes it so the
		// shared static list returns to its shipped size.
		Assert.Equal(1.5f, ModeDataSurvival.waves[waves.Count].hpMultiplicator);
		ModeDataSurvival.waves.RemoveAt(waves.Count);

		// Unity's JsonUtility cannot serialize a top-level array, so the helper wraps it in an
		// object under "Items" and unwraps it when reading.
		string json = JsonHelper.ToJson(new[] { new WeaponBalance { damage = 25, recoil = 0.5f }, new WeaponBalance { damage = 35, recoil = 1 } });
		Assert.StartsWith("{\"Items\":[", json);
		Assert.Equal(new[] { 25f, 35f }, JsonHelper.FromJson<WeaponBalance>(json).Select(b => b.damage));
	}
}
