// Test scenes: NPC prefabs and their CharacterData as the game's scene holds them.
// Used by the tests (enemies, police, rampage, survival, player, story, vehicles):
//   Npcs.Register()  — the assets NPCs load by path (call after GameScene.Register, before the scene loads);
//   Npcs.Character(type, behaviour, count, weapon = Melee) — a CharacterData whose one model is an NPC prefab;
//   Npcs.Model(data, behaviour, weapon) — one more NPC prefab carrying that data;
//   Npcs.Police(position) — the police station: a PoliceController with its three stars and three officers.
using System.Collections.Generic;
using GameEngine;
using UnityEngine;
using UnityEngine.AI;

public static class Npcs
{
	/// <summary>The effects NPCs play by path: the headshot and move-smoke particles, the blood decal.</summary>
	public static void Register()
	{
		EngineHost.RegisterAsset("Effects/Headshot", EngineHost.Prefab("Headshot", go => go.AddComponent<ParticleSystem>()));
		EngineHost.RegisterAsset("Effects/MoveSmoke", EngineHost.Prefab("MoveSmoke", go => go.AddComponent<ParticleSystem>()));
		EngineHost.RegisterAsset("Effects/DeadEffect", EngineHost.Prefab("DeadEffect"));
	}

	/// <summary>An enemy (or civilian) type: its settings asset with one model prefab, count instances made on start.</summary>
	public static CharacterData Character(EnemyID type, NPCBase.BehaviorType behaviour, int count,
		NPCBase.WeaponType weapon = NPCBase.WeaponType.Melee)
	{
		var data = new CharacterData();
		data.name = type.ToString();
		data.type = type;
		data.indicatorSprite = new Sprite { name = "Indicator" + type };
		data.moveHash = Animator.StringToHash("Walk");
		data.attackHashes = new[] { Animator.StringToHash("Attack") };
		data.roarHash = Animator.StringToHash("Roar");
		data.idleRanged = Animator.StringToHash("IdleRanged");
		data.audioDeath = new[] { new AudioClip { name = "Death" } };
		data.audioRoar = new AudioClip[0];
		data.audioEmotion = new AudioClip[0];
		data.audioShoot = new[] { new AudioClip { name = "Shoot" } };
		data.attackDistance = weapon == NPCBase.WeaponType.Ranged ? 15f : 2f;
		data.maxInstantiateOnStart = count;
		// A static NPC holds its post.
		if (behaviour == NPCBase.BehaviorType.Static) data.moveSpeed = 0f;
		if (behaviour == NPCBase.BehaviorType.Civilian) data.moveSpeed = 1.5f;
		data.models = new[] { Model(data, behaviour, weapon) };
		return data;
	}

	/// <summary>A humanoid NPC: body capsule and head hit box on the shootable layer, three ragdoll bones, health bar.</summary>
	public static NPCBase Model(CharacterData data, NPCBase.BehaviorType behaviour, NPCBase.WeaponType weapon)
	{
		GameObject prefab = EngineHost.Prefab(data.type + "_" + behaviour, go =>
		{
			go.layer = Engine.LAYER_SHOOTABLE;
			go.tag = "Body";
			go.AddComponent<AudioSource>();
			go.AddComponent<Animator>().runtimeAnimatorController = Controller();
			go.AddComponent<NavMeshAgent>();
			var capsule = go.AddComponent<CapsuleCollider>();
			capsule.center = new Vector3(0, 0.9f, 0);
			capsule.height = 1.8f;
			capsule.radius = 0.3f;

			NPCBase npc = go.AddComponent<NPCBase>();
			npc.data = data;
			npc.behtype = behaviour;
			npc.type = weapon;
			npc.aggroDistance = 30;
			npc.rangedAcc = 0.4f;
			npc.isPolice = data.type == EnemyID.Police;
			npc.bodyCollider = capsule;
			npc.bones = new List<Bone>();
			Transform hips = Child(go.transform, "Hips", new Vector3(0, 0.9f, 0));
			Transform spine = Child(hips, "Spine", new Vector3(0, 0.4f, 0));
			Transform head = Child(spine, "Head", new Vector3(0, 0.3f, 0));
			foreach (Transform bone in new[] { hips, spine, head })
			{
				var body = bone.gameObject.AddComponent<Rigidbody>();
				body.isKinematic = true;
				var col = bone.gameObject.AddComponent<SphereCollider>();
				col.radius = 0.15f;
				col.enabled = false;
				npc.bones.Add(new Bone { collider = col, rigibody = body, transform = bone });
			}
			npc.head = head;
			// The head's own hit box stays on while the bones' colliders are off.
			var headBox = Child(head, "HeadHitBox", Vector3.zero).gameObject.AddComponent<SphereCollider>();
			headBox.radius = 0.15f;
			npc.healthBar = Child(go.transform, "HealthBar", new Vector3(0, 2.1f, 0)).gameObject.AddComponent<ParticleSystem>();
			if (weapon == NPCBase.WeaponType.Ranged)
			{
				npc.rangedMuzzle = Child(head, "Muzzle", new Vector3(0.2f, -0.3f, 0.5f)).gameObject;
				npc.rangedMuzzle.SetActive(false);
			}
			// Saved inactive: whoever places an instance switches it on.
			go.SetActive(false);
		});
		return prefab.GetComponent<NPCBase>();
	}

	/// <summary>The police station: its wanted-level stars (off) and the officers it sends.</summary>
	public static PoliceController Police(Vector3 position)
	{
		var go = new GameObject("Police");
		go.transform.position = position;
		PoliceController police = go.AddComponent<PoliceController>();
		police.stars = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			GameObject star = Child(go.transform, "Star" + i, Vector3.zero).gameObject;
			star.SetActive(false);
			police.stars.Add(star);
		}
		CharacterData officer = Character(EnemyID.Police, NPCBase.BehaviorType.Aggro, 0, NPCBase.WeaponType.Ranged);
		police.police = new List<NPCBase> { officer.models[0], Model(officer, NPCBase.BehaviorType.Aggro, NPCBase.WeaponType.Ranged),
			Model(officer, NPCBase.BehaviorType.Aggro, NPCBase.WeaponType.Melee) };
		police.allBots = new List<NPCBase>();
		return police;
	}

	/// <summary>
	/// The NPC's animator controller. Clips that NPCBase waits on end through ActionCallback:
	/// the attack sends 1 at the strike and 2 at its end; hit, roar and get-up send it at their end.
	/// </summary>
	public static RuntimeAnimatorController Controller()
	{
		var c = new RuntimeAnimatorController();
		c.AddState("Idle", 1f, loop: true);
		c.AddState("IdleRanged", 1f, loop: true);
		c.AddState("Walk", 1f, loop: true);
		c.AddState("Run", 0.8f, loop: true).nameHash = 472647562;   // the clip the scripts know by hash only
		c.AddState("Attack", 1f)
			.AddEvent(new AnimationEvent(0.4f, "ActionCallback", 1))
			.AddEvent(new AnimationEvent(0.95f, "ActionCallback", 2));
		c.AddState("Roar", 1.5f, next: "Idle").AddEvent(new AnimationEvent(1.45f, "ActionCallback", 0));
		c.AddState("Hit", 0.5f, next: "Idle").AddEvent(new AnimationEvent(0.45f, "ActionCallback", 0));
		c.AddState("GetUpFront", 1.5f, tag: "WakeUp", next: "Idle").AddEvent(new AnimationEvent(1.45f, "ActionCallback", 0));
		c.AddState("GetUpBack", 1.5f, tag: "WakeUp", next: "Idle").AddEvent(new AnimationEvent(1.45f, "ActionCallback", 0));
		return c;
	}

	static Transform Child(Transform parent, string name, Vector3 localPosition)
	{
		var go = new GameObject(name) { layer = parent.gameObject.layer };
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go.transform;
	}
}
