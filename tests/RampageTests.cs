// Rampage missions and raids on the example's game scene with rampage points and the NPCs of Npcs.
using System.Collections.Generic;
using System.Linq;
using GameEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RampageTests
{
	/// <summary>
	/// Each Start replaces the mode, so a test that calls Start twice checks only the second one.
	/// </summary>
	static ModeRampage rampage;

	/// <summary>The game scene plus the rampage mode and its points (each: kill target, seconds, a zombie).</summary>
	static void Start(bool tutorialCompleted, int points = 2, int enemyCount = 2, float time = 60f)
	{
		// The tutorial flag is written before StartGame so the mode reads it when the scene
		// starts.
		TestHost.Fresh();
		Preferences.SetBool("tutorial_completed", tutorialCompleted);
		Npcs.Register();
		TestHost.StartGame();
		List<NPCBase> bots = new List<NPCBase> { Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 1).models[0] };

		var go = new GameObject("Rampage");
		// The mode object stays inactive until every field is set, because Unity runs a
		// component's start-up only when its object activates.
		go.SetActive(false);
		rampage = go.AddComponent<ModeRampage>();
		rampage.modeSurvival = GameScene.mode;
		rampage.timerObj = new GameObject("Timer");
		rampage.timerObj.SetActive(false);
		rampage.timerText = rampage.timerObj.AddComponent<Text>();
		rampage.startFrase = new GameObject("StartFrase");
		rampage.startFrase.SetActive(false);
		rampage.bots = bots;
		rampage.allBots = new List<NPCBase>();
		rampage.spawnFirstMissionPoints = Enumerable.Range(0, 3).Select(i => new GameObject("First" + i).transform).ToList();
		// The three first-mission spawns lie at x 0, 3 and 6, 60 units along z.
		for (int i = 0; i < 3; i++) rampage.spawnFirstMissionPoints[i].position = new Vector3(i * 3, 0, 60);
		rampage.points = new List<MissionRampagePoint>();
		for (int i = 0; i < points; i++)
		{
			var p = new GameObject("Point" + i);
			p.SetActive(false);
			// Points lie at z -20, -30 and so on, each with a trigger box the player can walk
			// into.
			p.transform.position = new Vector3(0, 0, -20 - 10 * i);
			p.AddComponent<BoxCollider>().isTrigger = true;
			MissionRampagePoint point = p.AddComponent<MissionRampagePoint>();
			point.id = i;
			point.enemyCount = enemyCount;
			point.time = time;
			point.bots = bots;
			// The tutorial's first mission is placed in the scene already shown.
			point.isFirstMission = i == 0;
			// Only the tutorial's first point starts active. With the tutorial completed, all
			// start inactive and the mode picks which point to show.
			p.SetActive(i == 0 && !tutorialCompleted);
			rampage.points.Add(point);
		}
		go.SetActive(true);
		EngineHost.Run(0.1f);
	}

	/// <summary>
	/// Loaded scans every loaded scene by name.
	/// </summary>
	static bool Loaded(string scene) => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == scene);

	static void Kill(NPCBase npc) => npc.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);

	[Fact]
	public void EnteringAPointStartsTheMissionAndKillsCompleteItAndShowTheNextPoint()
	{
		Start(tutorialCompleted: true);
		MissionRampagePoint point = rampage.points[0];
		Assert.True(point.gameObject.activeSelf);
		Assert.False(rampage.points[1].gameObject.activeSelf);

		// Entering with less than full armor opens the armor offer, and closing it leaves 100
		// armor. The mission then starts within a second.
		Engine.playerTransfrom.position = point.transform.position;
		EngineHost.Run(0.1f);
		Assert.True(Engine.UI.armorOffer.activeSelf);
		Engine.UI.CloseArmorOffer();
		Assert.Equal(100f, Engine.player.currentArmor);
		Assert.False(Engine.UI.armorOffer.activeSelf);

		EngineHost.Run(1f);
		Assert.False(point.gameObject.activeSelf);
		Assert.Equal(Game.TypeGame.Rampage, Game.currentTypeGame);
		Assert.Same(ModeDataSurvival.waves[0], GameScene.mode.wave);
		Assert.True(Engine.UI.wavePanel.activeSelf);
		Assert.Equal("missionMusic", Game.mainAudio.clip.name);
		Assert.True(rampage.startFrase.activeSelf);
		EngineHost.Run(3f);
		Assert.False(rampage.startFrase.activeSelf);
		Assert.True(rampage.timerObj.activeSelf);
		var seen = new HashSet<NPCBase>();
		for (int i = 0; i < 16; i++)
		{
			EngineHost.Run(0.5f);
			// HashSet.Add returns false on a repeat, so each bot is checked once, on the step it
			// first appears.
			foreach (NPCBase b in rampage.allBots.Where(seen.Add))   // a new one: on the ring around the player
				Assert.InRange(Vector3.Distance(b.transform.position, Engine.playerTransfrom.position), 15f, 21f);
		}
		// After 3 s of start phrase and 8 s of this loop, the 60 s timer reads between 00:50 and
		// 00:53.
		Assert.Matches("^00:5[0-3]$", rampage.timerText.text);
		Assert.NotEmpty(rampage.allBots);

		// Calling Kill on index 0 twice works because, after 1.1 s, the first dead bot is no
		// longer at the front. The second kill completes the mission in the same frame.
		Kill(rampage.allBots[0]);
		EngineHost.Run(1.1f);
		Assert.Equal("1 / 2", GameScene.textZombies.text);
		Assert.False(Loaded("HUDReward"));
		Kill(rampage.allBots[0]);
		EngineHost.Frame();
		Assert.True(Loaded("HUDReward"));
		Assert.Same(GameScene.mode.wave, SettingsManager.waveForReward);
		Assert.Equal("defaultMusic", Game.mainAudio.clip.name);
		Assert.Equal(1, PlayerPrefs.GetInt("numMission"));
		Assert.True(rampage.points[1].gameObject.activeSelf);
		Assert.False(rampage.isStartMission);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void TimeoutFailsAndKillsTheRestWithoutCountingThem()
	{
		Start(tutorialCompleted: true, enemyCount: 50, time: 8f);
		Engine.player.AddArmor(100);   // full armor: the point starts the mission at once
		Engine.playerTransfrom.position = rampage.points[0].transform.position;
		// With full armor no offer appears, so 4.5 s is enough for the mission to start. The 8 s
		// timer then runs out between 10.5 and 13.5 s.
		EngineHost.Run(4.5f);
		Assert.True(rampage.isStartMission);
		EngineHost.Run(6f);
		List<NPCBase> left = new List<NPCBase>(rampage.allBots);
		Assert.NotEmpty(left);
		int killed = Engine.Status.enemiesKilled;
		EngineHost.Run(3f);
		Assert.True(Loaded("HUDDead"));
		Assert.False(rampage.isStartMission);
		Assert.False(rampage.timerObj.activeSelf);
		// Bots left at the timeout are either destroyed or dead with isMissionDeath set, and none
		// of them raises the kill count.
		Assert.All(left, b => Assert.True(!b || b.dead && b.isMissionDeath));
		Assert.Equal(killed, Engine.Status.enemiesKilled);
		Assert.Equal(0, rampage.currentEnemyCount);
		Assert.Equal(0, PlayerPrefs.GetInt("numMission"));
	}

	[Fact]
	public void SpawnsStayUnderTheCapsAndTheTutorialUsesItsPoints()
	{
		Start(tutorialCompleted: true, enemyCount: 50, time: 100f);
		Engine.player.Immortality(100);   // the zombies must not end the mission by killing the player
		rampage.points[0].StartMission();
		EngineHost.Run(40f);
		// Even with a target of 50, no more than 5 bots are alive at once after 40 s.
		Assert.Equal(5, rampage.allBots.Count);

		Start(tutorialCompleted: false, enemyCount: 50, time: 100f);
		rampage.points[0].StartMission();
		EngineHost.Run(8f);
		// The tutorial mission places exactly 3 bots, each within a unit of a first-mission spawn,
		// and brings no more 10 s later.
		Assert.Equal(3, rampage.allBots.Count);
		Assert.All(rampage.allBots, b => Assert.Contains(rampage.spawnFirstMissionPoints, p => Vector3.Distance(p.position, b.transform.position) < 1f));
		EngineHost.Run(10f);
		Assert.Equal(3, rampage.allBots.Count);
	}

	[Fact]
	public void AboveMissionFifteenARandomPointAndItsWaveAreUsed()
	{
		TestHost.Fresh();
		PlayerPrefs.SetInt("numMission", 16);
		Start(tutorialCompleted: true, points: 16);
		// With numMission at 16, exactly one of the 16 points is shown, with an id from 0 to 14,
		// and its wave is waves[id].
		MissionRampagePoint point = rampage.points.Single(p => p.gameObject.activeSelf);
		Assert.InRange(point.id, 0, 14);
		point.StartMission();
		EngineHost.Run(1f);
		Assert.Same(ModeDataSurvival.waves[point.id], GameScene.mode.wave);
	}

	/// <summary>Runs until eight raids have come, each raider shot dead; returns how many each brought.</summary>
	static List<int> EightRaids()
	{
		// EightRaids takes up to 1600 one-second steps. On each alert it waits 0.5 s, counts the
		// living raiders, hides the panel and kills them all.
		var raids = new List<int>();
		for (int i = 0; i < 1600 && raids.Count < 8; i++)
		{
			EngineHost.Run(1f);
			if (Engine.UI.alertPanel.activeSelf)
			{
				EngineHost.Run(0.5f);
				Assert.False(rampage.isAttackAlert);
				raids.Add(rampage.allBots.Count(b => !b.dead));
				Engine.UI.alertPanel.SetActive(false);
				rampage.allBots.ForEach(Kill);
			}
		}
		return raids;
	}

	[Fact]
	public void AfterTheTutorialRaidsComeWithTheAlertAndOneToThreeRaidersBeforeAndAfterAWonMission()
	{
		Start(tutorialCompleted: true);
		Engine.player.Immortality(10000);
		List<int> raids = EightRaids();
		Assert.Equal(8, raids.Count);
		Assert.All(raids, n => Assert.InRange(n, 1, 3));
		// At least one later raid brings more than one raider, so counts are not carried over
		// between raids.
		Assert.Contains(raids.Skip(1), n => n > 1);   // each raid counts its own raiders

		rampage.points[0].StartMission();
		EngineHost.Run(15f);
		// Two kills meet the mission's target of 2, and raids keep coming afterward.
		Kill(rampage.allBots[0]);
		Kill(rampage.allBots[0]);
		Assert.True(Loaded("HUDReward"));
		Assert.Equal(8, EightRaids().Count);
	}
}
