// Enemies, civilians and the police on the example's game scene with the NPCs of Npcs.
using System.Collections.Generic;
using System.Linq;
using GameEngine;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class EnemiesTests
{
	static Vector3 PlayerAt => Engine.playerTransfrom.position;

	static void Start()
	{
		// The order matters. Fresh resets the host first, and Npcs.Register runs before StartGame
		// so the game scene starts with the NPCs of Npcs available.
		TestHost.Fresh();
		Npcs.Register();
		TestHost.StartGame();
	}

	/// <summary>Places an instance of the model as a mode does, facing the player.</summary>
	static NPCBase Spawn(NPCBase model, Vector3 offset, System.Action<NPCBase> before = null)
	{
		// The rotation looks along -offset, from the spawn point back toward the player: offset
		// (0,0,40) gives a look direction of (0,0,-40). The callback runs before SetActive(true),
		// so fields it sets, such as canRespawn or isIdleCivil, are already in place when the
		// instance activates. One frame then lets it start.
		NPCBase npc = Object.Instantiate(model, PlayerAt + offset, Quaternion.LookRotation(-offset));
		before?.Invoke(npc);
		npc.gameObject.SetActive(true);
		EngineHost.Frame();
		return npc;
	}

	[Fact]
	public void AggroEnemyChasesAndStrikesThePlayerThenDiesAndIsHandedToTheMode()
	{
		Start();
		ModeSurvival mode = GameScene.mode;
		// The mode's only character is an aggro zombie. Clearing the enemy table and rebuilding it
		// before NextWave makes this zombie the one the wave places, found at
		// enemies[EnemyID.Zombie][0].
		mode.characters = new[] { Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 1) };
		mode.enemies.Clear();
		mode.CreateEnemiesList();
		mode.NextWave();
		NPCBase npc = mode.enemies[EnemyID.Zombie][0];
		EngineHost.Run(0.2f);
		Assert.True(npc.gameObject.activeSelf);
		// The wave places it on a ring 15 to 25 units from the player.
		Assert.InRange(Vector3.Distance(npc.transform.position, PlayerAt), 15f, 25f);

		EngineHost.Run(6f);
		Assert.True(Vector3.Distance(npc.transform.position, PlayerAt) < 2f);
		// Each strike takes 9, so any health of 100 - 9k leaves remainder 1: 91 % 9 = 1 and 82 % 9
		// = 1. A miss-free 100 fails the first check.
		Assert.True(Engine.player.currentHealth < 100 && Engine.player.currentHealth % 9 == 1);   // strikes of 9
		Assert.False(npc.indicator.hide);

		int money = Engine.Status.money;
		// A hit of 1000 kills at once. The kill count and the hidden indicator change in the same
		// call, before any frame runs.
		npc.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.True(npc.dead);
		Assert.Equal(1, Engine.Status.enemiesKilled);
		Assert.True(npc.indicator.hide);
		// At 1.5 s only the death effect exists and no money has come. By 2.5 s the reward of 150
		// has arrived, and the same instance is alive again with full health, so it was reused
		// rather than destroyed.
		EngineHost.Run(1.5f);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("DeadEffect"));
		Assert.Equal(money, Engine.Status.money);
		EngineHost.Run(1f);
		Assert.Equal(money + 150, Engine.Status.money);
		Assert.False(npc.dead);
		Assert.Equal(npc.health, npc.currentHealth);
		Assert.False(npc.indicator.hide);

		// Far from the player it is handed back to the mode, which places it again.
		npc.GetComponent<NavMeshAgent>().Warp(PlayerAt + new Vector3(0, 0, 150));
		EngineHost.Run(4f);   // checked every 1.5 s, or 3.5 s after a hand-over
		// Differing from the warp point shows the mode moved the zombie after it was handed back.
		Assert.NotEqual(PlayerAt + new Vector3(0, 0, 150), npc.transform.position);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void KillsLightStarsThePoliceComeAndLeaveAsTheRatingFalls()
	{
		Start();
		// The controller stands 50 units to the player's side. One frame lets it start before any
		// kill is counted.
		PoliceController police = Npcs.Police(PlayerAt + new Vector3(50, 0, 0));
		EngineHost.Frame();
		// Stars reads the three star objects' active flags in order, star 0 first.
		bool[] Stars() => police.stars.Select(s => s.activeSelf).ToArray();

		// canRespawn is cleared before activation, so the killed officer is not brought back and
		// only the rating changes.
		NPCBase officer = Spawn(Npcs.Character(EnemyID.Police, NPCBase.BehaviorType.Aggro, 1).models[0], new Vector3(0, 0, 40), n => n.canRespawn = false);
		officer.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.Equal(new[] { true, false, false }, Stars());

		// Starting at 1 makes the civilian's death visible as the count dropping to 0.
		AIContoller.manager.currentHumans = 1;
		NPCBase idle = Spawn(Npcs.Character(EnemyID.Civilian, NPCBase.BehaviorType.Civilian, 1).models[0], new Vector3(0, 0, -40), n => n.isIdleCivil = true);
		idle.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.Equal(0, AIContoller.manager.currentHumans);
		Assert.Equal(5f, police.raiting, 2);
		Assert.Equal(new[] { true, true, false }, Stars());

		// Over 10 s at 0.1 a second the rating goes from 5 to about 4.0. By then two bots have
		// been sent, and both are within 3 units of the controller's position.
		EngineHost.Run(10f);
		Assert.Equal(2, police.allBots.Count);
		Assert.All(police.allBots, b => Assert.True(Vector3.Distance(b.transform.position, police.transform.position) < 3f));
		Assert.InRange(police.raiting, 3.9f, 4.2f);
		// A copy is kept because allBots empties once the bots leave.
		List<NPCBase> sent = new List<NPCBase>(police.allBots);

		// 0.1 a second down to 3, then 0.05 a second: under 0.9 after about 62 s more.
		EngineHost.Run(40f);
		// From about 4.0, ten seconds reach 3.0, and thirty more at 0.05 reach about 1.5, which
		// leaves one star.
		Assert.Equal(new[] { true, false, false }, Stars());
		EngineHost.Run(25f);
		// Twenty-five more seconds at 0.05 take 1.5 to about 0.25.
		Assert.True(police.raiting < 0.9f);
		Assert.Equal(new[] { false, false, false }, Stars());
		EngineHost.Run(3f);
		// The sent bots compare false through Unity's object bool, so they were destroyed and not
		// merely removed from the list.
		Assert.Empty(police.allBots);
		Assert.All(sent, b => Assert.False(b));
		// The total of 2 is the officer and the civilian; bots leaving add nothing.
		Assert.Equal(2, Engine.Status.enemiesKilled);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void ArmorHeadshotRagdollAndCiviliansFollowTheDamageRules()
	{
		Start();
		NPCBase npc = Spawn(Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Aggro, 1).models[0], new Vector3(0, 0, 50));
		// Armor 15 takes the whole hit of 20 and goes to -5, while health stays at 100, so the
		// part above the armor does not reach health here.
		npc.currentArmor = 15;
		npc.Damage(20, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.Equal(-5f, npc.currentArmor);
		Assert.Equal(100f, npc.currentHealth);
		// A hit of 10 at a point 0.1 above the head takes health from 100 to 85. The health bar's
		// start size follows the fraction, 85 / 100 = 0.85.
		npc.Damage(10, Engine.playerTransfrom, DamageTypes.Weapon, npc.head.position + new Vector3(0, 0.1f, 0), 0);
		Assert.Equal(85f, npc.currentHealth);
		Assert.Equal(0.85f, npc.healthBar.main.startSizeX.constant, 3);
		Assert.Equal(EnemyActions.Hit, npc.currentAction);

		// An explosion, with the last argument 1, ragdolls it. The ragdoll ends between 4.2 and
		// 4.4 s, hands over to GetUp, and GetUp is over within 1.6 s more.
		npc.Damage(5, Engine.playerTransfrom, DamageTypes.Explosion, Vector3.zero, 1);
		Assert.True(npc.isRagdoll);
		EngineHost.Run(4.2f);
		Assert.True(npc.isRagdoll);
		EngineHost.Run(0.2f);
		Assert.False(npc.isRagdoll);
		Assert.Equal(EnemyActions.GetUp, npc.currentAction);
		EngineHost.Run(1.6f);
		Assert.NotEqual(EnemyActions.GetUp, npc.currentAction);   // the get-up clip ended it

		// Any object tagged Vehicle counts as a vehicle attacker. With the last argument 10 it
		// also ragdolls, this time for between 3.6 and 3.8 s.
		var car = new GameObject("Car") { tag = "Vehicle" };
		npc.Damage(5, car.transform, DamageTypes.Weapon, Vector3.zero, 10);
		Assert.True(npc.isRagdoll);
		EngineHost.Run(3.6f);
		Assert.True(npc.isRagdoll);
		EngineHost.Run(0.2f);
		Assert.False(npc.isRagdoll);

		Assert.False(Engine.UI.isActiveHeadShot);
		// Hitting exactly at the head's position with lethal damage kills, scales the head to zero
		// and raises the HUD's headshot flag.
		npc.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, npc.head.position, 0);
		Assert.True(npc.dead);
		Assert.Equal(Vector3.zero, npc.head.localScale);
		Assert.True(Engine.UI.isActiveHeadShot);

		NPCBase civilian = Spawn(Npcs.Character(EnemyID.Civilian, NPCBase.BehaviorType.Civilian, 1).models[0], new Vector3(0, 0, -20));
		// A hit from the player sends the civilian running at agent speed 4.5. A vehicle stops its
		// agent with the Ragdoll action, and an explosion makes it a ragdoll.
		civilian.Damage(1, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
		Assert.Equal(EnemyActions.Run, civilian.currentAction);
		Assert.Equal(4.5f, civilian.GetComponent<NavMeshAgent>().speed);
		civilian.Damage(1, car.transform, DamageTypes.Weapon, Vector3.zero, 10);
		Assert.Equal(EnemyActions.Ragdoll, civilian.currentAction);
		Assert.True(civilian.GetComponent<NavMeshAgent>().isStopped);
		civilian.Damage(1, Engine.playerTransfrom, DamageTypes.Explosion, Vector3.zero, 1);
		Assert.True(civilian.isRagdoll);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void StrikesHitByTheChanceRuleMeleeAlwaysAndABossTwice()
	{
		Start();
		float hp = Engine.player.currentHealth;
		// Strike forces the Attack action and calls ActionCallback(1) directly. It returns only
		// what this strike took and stores the new health in hp, so the next call measures from
		// there.
		float Strike(NPCBase npc)
		{
			npc.currentAction = EnemyActions.Attack;
			npc.ActionCallback(1);
			float dealt = hp - Engine.player.currentHealth;
			hp = Engine.player.currentHealth;
			return dealt;
		}

		NPCBase shooter = Spawn(Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Static, 1, NPCBase.WeaponType.Ranged).models[0],
			new Vector3(0, 0, 6), n => n.rangedAcc = 0);
		// The shooter sees the player, so every miss after this comes from the accuracy rule and
		// not from sight.
		Assert.True(shooter.CalculateVisible());
		Assert.Equal(10f, Strike(shooter));   // the first shot always lands
		Assert.Equal(0f, Strike(shooter));    // then a zero accuracy misses...
		// The loop ends only on a hit. The range of 1 to 21 means at most 21 misses in a row occur
		// before a hit.
		int misses = 1;
		while (Strike(shooter) == 0f) misses++;
		Assert.InRange(misses, 1, 21);        // ...until each miss's bonus makes a hit sure

		// At one unit the zombie strikes in melee for 10 every time, and isBoss doubles that to
		// 20.
		NPCBase melee = Spawn(Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 1).models[0], new Vector3(0, 0, 1));
		Assert.Equal(10f, Strike(melee));
		Assert.Equal(10f, Strike(melee));
		melee.isBoss = true;
		Assert.Equal(20f, Strike(melee));
	}

	[Fact]
	public void LootDropsByTheRunningChanceAndNotOnAMissionDeath()
	{
		Start();
		NPCBase model = Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 1).models[0];
		// Drops spawns a zombie carrying two loot entries with the given chances, kills it and
		// waits 2.5 s. It then counts and destroys every object whose name starts with Loot. The
		// extra frame lets Unity's deferred Destroy finish, so the next call counts only its own
		// drops.
		int Drops(int first, int second, bool missionDeath)
		{
			NPCBase npc = Spawn(model, new Vector3(0, 0, 50), n =>
			{
				// Without respawn the dead zombie is destroyed, which the check that npc compares
				// false relies on.
				n.canRespawn = false;
				n.isMissionDeath = missionDeath;
				n.gameObject.AddComponent<SpawnWeaponsOnDeath>().obj = new List<SpawnWeaponsOnDeath.SpawnObject>
				{
					new SpawnWeaponsOnDeath.SpawnObject { prefab = EngineHost.Prefab("LootA"), chance = first },
					new SpawnWeaponsOnDeath.SpawnObject { prefab = EngineHost.Prefab("LootB"), chance = second },
				};
			});
			npc.Damage(1000, Engine.playerTransfrom, DamageTypes.Weapon, Vector3.zero, 0);
			EngineHost.Run(2.5f);
			Assert.False(npc);
			int n = Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Loot"));
			foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Loot"))) Object.Destroy(t.gameObject);
			EngineHost.Frame();
			return n;
		}
		Assert.Equal(2, Drops(100, 0, false));   // once the running total reaches the roll, the rest drop too
		// A chance of 0 drops nothing for A, and 100 for B drops only B.
		Assert.Equal(1, Drops(0, 100, false));
		Assert.Equal(0, Drops(0, 0, false));
		// A mission death drops nothing even with both chances at 100.
		Assert.Equal(0, Drops(100, 100, true));
	}

	[Fact]
	public void PatrolWalksThePathInOrderAndReactionsPickTheBehaviour()
	{
		Start();
		var pathObject = new GameObject("Path");
		// Both objects stay inactive while their fields and components are set, so the path points
		// and the walker's references exist when each activates.
		pathObject.SetActive(false);
		pathObject.transform.position = PlayerAt + new Vector3(0, 0, 20);
		AIPath path = pathObject.AddComponent<AIPath>();
		path.localPatch = new[] { new Vector3(0, 0, 2), new Vector3(2, 0, 2), new Vector3(2, 0, 0) };
		pathObject.SetActive(true);
		var go = new GameObject("Walker");
		go.SetActive(false);
		go.transform.position = path.transform.position;
		AIBase ai = go.AddComponent<AIBase>();
		go.AddComponent<SCIK>();
		ai.patrolPath = ai.runAwayPath = path;
		ai.reaction = go.AddComponent<AIReactionCitizen>();
		go.SetActive(true);

		var reached = new List<Vector3>();
		// The walk is watched for up to 500 frames and stops after four arrivals. A point counts
		// when the walker is within 0.05 of it. FirstOrDefault gives Vector3.zero when none is
		// near, and the same point on consecutive frames is recorded once.
		for (int i = 0; i < 500 && reached.Count < 4; i++)
		{
			EngineHost.Frame();
			Vector3 at = path.patch.FirstOrDefault(p => Vector3.Distance(p, go.transform.position) < 0.05f);
			if (at != Vector3.zero && (reached.Count == 0 || reached[^1] != at)) reached.Add(at);
		}
		Vector3 o = path.transform.position;
		// Arrivals follow the local points in order, offset by the path's position, and then
		// return to the first, so the path loops.
		Assert.Equal(new[] { o + path.localPatch[0], o + path.localPatch[1], o + path.localPatch[2], o + path.localPatch[0] }, reached);

		// HitByVehicle switches a patrolling walker to RunAway, but an Idle one stays Idle.
		ai.Reaction(AIBase.Events.HitByVehicle);
		Assert.Equal(AIBase.Behavior.RunAway, ai.behavior);
		ai.behavior = AIBase.Behavior.Idle;
		ai.Reaction(AIBase.Events.HitByVehicle);
		Assert.Equal(AIBase.Behavior.Idle, ai.behavior);

		foreach (AIReaction reaction in new AIReaction[] { ai.reaction, go.AddComponent<AIReactionPolice>(), go.AddComponent<AIReactionFBI>() })
		{
			// Each of the citizen, police and FBI reactions answers Shooting with RunAway or
			// Ducking and the three hit events with RunAway. None turns Patrol into Idle.
			Assert.Contains(reaction.Execute(AIBase.Events.Shooting, AIBase.Behavior.Idle), new[] { AIBase.Behavior.RunAway, AIBase.Behavior.Ducking });
			foreach (AIBase.Events e in new[] { AIBase.Events.ThrownFromVehicle, AIBase.Events.HitByVehicle, AIBase.Events.HitByHitByLiving })
				Assert.Equal(AIBase.Behavior.RunAway, reaction.Execute(e, AIBase.Behavior.Idle));
			Assert.Equal(AIBase.Behavior.Idle, reaction.Execute(AIBase.Events.None, AIBase.Behavior.Patrol));
		}
		Assert.Empty(EngineHost.errors);
	}
}
