// The host's part: the minimal game scene, built in code as the engine would load it from the
// scene file, and the assets the scripts load by path (weapons, the audio mixer, the atlas).
using System.Collections.Generic;
using GameEngine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the test scene in code and registers, before any load, the assets its scripts fetch by
/// path. Build fills the static fields below, which Program reads after EngineHost.LoadScene.
/// </summary>
public static class GameScene
{
	public const string NAME = "Game";

	public static Game game;
	public static ModeSurvival mode;
	public static PlayerBase[] players;
	public static Text textHP, textArmor, textMoney, textZombies;

	/// <summary>Registers the game scene and the assets its scripts load.</summary>
	public static void Register()
	{
		// The mixer is found under the path "Mixer" and has the groups "Master" and "Master/SFX".
		EngineHost.RegisterAsset("Mixer", new AudioMixer("Master", "Master/SFX"));
		var atlas = new Sprite[99];
		// Each sprite is named by its index, from "MainAtlas_0" to "MainAtlas_98".
		for (int i = 0; i < atlas.Length; i++) atlas[i] = new Sprite { name = "MainAtlas_" + i };
		EngineHost.RegisterAsset("Sprites/MainAtlas", atlas);
		// Each WeaponID gets a prefab at "Weapons/" plus its name, for example "Weapons/AK47".
		// Player later reads weapons by these same paths, so this loop has to run before Build.
		foreach (WeaponID id in System.Enum.GetValues(typeof(WeaponID)))
			EngineHost.RegisterAsset("Weapons/" + id, Weapon(id));
		EngineHost.RegisterScene(NAME, 1, Build);
	}

	static GameObject Weapon(WeaponID id)
	{
		return EngineHost.Prefab(id.ToString(), go =>
		{
			go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>();
			WeaponBase weapon = go.AddComponent<WeaponBase>();
			weapon.id = id;
			// Grenade is tested first, because it lies inside the Armature..Baseball range. By
			// enum order, Shovel (9) falls in 5..10 and becomes Melee. MP5 (11) and all ids below
			// Armature become Pistol.
			weapon.type = id == WeaponID.Grenade ? Types.WeaponType.Grenade
				: id >= WeaponID.Armature && id <= WeaponID.Baseball ? Types.WeaponType.Melee : Types.WeaponType.Pistol;
			// Melee weapons and grenades hold one round. Every other weapon reads its clip size
			// from Database.weapons at index (int)id, so AK47 reads entry 1.
			weapon.maxInClipBullets = weapon.type == Types.WeaponType.Melee || weapon.type == Types.WeaponType.Grenade ? 1 : Database.weapons[(int)id].collarSize;
			weapon.leftHand = Child(go, "LeftHand").transform;
			weapon.rightHand = Child(go, "RightHand").transform;
		});
	}

	/// <summary>
	/// With worldPositionStays false, the new object keeps its identity local pose, so it sits on
	/// the parent's origin.
	/// </summary>
	static GameObject Child(GameObject parent, string name, int layer = 0)
	{
		var go = new GameObject(name) { layer = layer };
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

	static void Build()
	{
		// The box is 1 high and centred at -0.5, so its top surface lies at y = 0 over a 400 by
		// 400 area.
		var ground = new GameObject("Ground") { layer = Engine.LAYER_GROUND };
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);

		// The camera carries the MainCamera tag.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();

		var hud = new GameObject("HUD");
		hud.AddComponent<Canvas>();

		var engine = new GameObject("Engine");
		UI ui = engine.AddComponent<UI>();
		engine.AddComponent<Status>();
		GameEngine.Resources resources = engine.AddComponent<GameEngine.Resources>();
		Tutorial tutorial = engine.AddComponent<Tutorial>();
		engine.AddComponent<Events>();
		engine.AddComponent<Engine>();
		engine.AddComponent<LoadConfigs>();
		engine.AddComponent<AIContoller>();
		SCEventsManager events = engine.AddComponent<SCEventsManager>();
		// These are the Texts that the countdown and caption coroutines write into and show.
		events.countdownMessage = Add<Text>(hud, "CountdownMessage");
		events.countdownTime = Add<Text>(hud, "CountdownTime");
		events.systemMessage = Add<Text>(hud, "SystemMessage");
		tutorial.group = Child(hud, "Tutorial");
		// The overlay starts hidden; Tutorial.Next switches it on.
		tutorial.group.SetActive(false);

		ui.mainCanvas = hud.GetComponent<Canvas>();
		ui.changeWeapon = Add<GarviNix.ClickHandler>(hud, "ChangeWeapon");
		ui.inVehicle = Add<GarviNix.ClickHandler>(hud, "InVehicle");
		ui.currentWave = Add<Text>(hud, "CurrentWave");
		ui.recordWave = Add<Text>(hud, "RecordWave");
		ui.money = Add<Text>(hud, "Money");
		ui.moneyChange = Add<Text>(hud, "MoneyChange");
		ui.moneyChangeAnimation = ui.moneyChange.gameObject.AddComponent<Animation>();
		ui.killStreak = Add<Text>(hud, "KillStreak");
		ui.killStreakAnimation = ui.killStreak.gameObject.AddComponent<Animation>();
		ui.headshotAnimation = Add<Animation>(hud, "Headshot");
		ui.headshotAnimation.gameObject.AddComponent<Image>();
		ui.headshotAnimation.gameObject.AddComponent<AnimationCallBack>();
		ui.headshotAnimation.clip = new AnimationClip();
		// The event fires at one second and names a method by its string. AnimationCallBack sits
		// on the same object to receive it.
		ui.headshotAnimation.clip.AddEvent(new AnimationEvent(1f, "AnimationCallBackHeadShot"));
		ui.strickSprites = new List<Sprite> { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		// The touchpad object is named "Touchpad", the name CameraBehaviour passes to TCKInput
		// when it reads its axes.
		ui.rotation = Add<TouchControlsKit.TCKTouchpad>(hud, "Touchpad");
		ui.hpOffer = Child(hud, "HPOffer");
		ui.armorOffer = Child(hud, "ArmorOffer");
		ui.ammoOffer = Child(hud, "AmmoOffer");
		ui.wavePanel = Child(hud, "WavePanel");
		ui.alertPanel = Child(hud, "AlertPanel");
		// The three offers and the alert panel start hidden. The wave panel stays shown.
		foreach (GameObject panel in new[] { ui.hpOffer, ui.armorOffer, ui.ammoOffer, ui.alertPanel }) panel.SetActive(false);
		// These fields are private, so they are set by name through reflection.
		var so = new SerializedFields(ui);
		so.Set("fade", Add<CanvasGroup>(hud, "Fade"));
		so.Set("offerLowAmmo", Child(hud, "OfferLowAmmo"));
		so.Set("offerLowHP", Child(hud, "OfferLowHP"));
		so.Set("lowAmmoAD", Add<Text>(hud, "LowAmmoAD"));
		so.Set("lowAmmoText", Add<Text>(hud, "LowAmmoText"));
		so.Set("dialogNeedInternet", Child(hud, "DialogNeedInternet"));
		GameObject interactive = Child(hud, "Interactive");
		interactive.SetActive(false);
		so.Set("interactive", interactive);

		// Sixteen clips named "Sound0" to "Sound15".
		resources.sounds = new AudioClip[16];
		for (int i = 0; i < resources.sounds.Length; i++) resources.sounds[i] = new AudioClip { name = "Sound" + i };
		resources.characters = new CharacterData[0];
		// resources.players holds the same two objects that are kept in the static players array.
		players = new[] { Player("Player0", camera, hud), Player("Player1", camera, hud) };
		resources.players = new[] { players[0].gameObject, players[1].gameObject };

		var gameObject = new GameObject("Game");
		gameObject.AddComponent<AudioSource>();
		game = gameObject.AddComponent<Game>();
		// Music gets its own child AudioSource, apart from the AudioSource on the Game object
		// itself.
		game.audioSource = Child(gameObject, "Music");
		game.audioSource.AddComponent<AudioSource>();
		game.startWave = new AudioClip { name = "startWave" };
		game.addMoney = new AudioClip { name = "addMoney" };
		game.missionMusic = new AudioClip { name = "missionMusic" };
		game.defaultMusic = new AudioClip { name = "defaultMusic" };
		game.missionCompleteMusic = new AudioClip { name = "missionCompleteMusic" };
		// Each Text is stored both on Game and in a static field, so Program can print what the
		// HUD shows.
		game.textHP = textHP = Add<Text>(hud, "HP");
		game.textArmor = textArmor = Add<Text>(hud, "Armor");
		textArmor.text = "0";
		// Money shares the same Text object as ui.money.
		game.textMoney = textMoney = ui.money;
		game.textZombies = textZombies = Add<Text>(hud, "Zombies");
		game.stamina = Add<Image>(hud, "Stamina");
		game.kickCdIm = Add<Image>(hud, "KickCooldown");
		game.vehicleFuelImage = Add<Image>(hud, "Fuel");
		game.vehicleFuelImage.gameObject.AddComponent<Animation>();
		game.fuelOffer = Child(hud, "FuelOffer");
		game.fuelOffer.SetActive(false);

		var points = new GameObject("PlayerPoints").AddComponent<SpawnPoints>();
		points.points = new[] { Child(points.gameObject, "Point0").transform, Child(points.gameObject, "Point1").transform };
		// The two points sit 20 apart on x; the second is turned 90 degrees about the vertical
		// axis.
		points.points[0].position = new Vector3(10, 0, 5);
		points.points[1].position = new Vector3(-10, 0, 5);
		points.points[1].rotation = Quaternion.Euler(0, 90, 0);

		// Survival is the only mode in game.modes, and it spawns at the two points above.
		mode = Child(gameObject, "Survival").AddComponent<ModeSurvival>();
		mode.playerPoints = points;
		mode.characters = new CharacterData[0];
		mode.civilianPositions = new List<Transform>();
		game.modes = new GameModes[] { mode };
	}

	/// <summary>A hero: inactive until Engine picks it by the stored playerId.</summary>
	static PlayerBase Player(string name, GameObject camera, GameObject hud)
	{
		var go = new GameObject(name) { tag = "Player", layer = Engine.LAYER_SHOOTABLE };
		// The object is deactivated before its components are added, so their Awake waits until
		// Engine activates the chosen hero.
		go.SetActive(false);
		PlayerBase player = go.AddComponent<PlayerBase>();
		go.AddComponent<CameraBehaviour>();
		go.AddComponent<Controller>();
		go.AddComponent<AudioSource>();
		go.AddComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
		go.AddComponent<DriveVehicle>();
		go.AddComponent<SCIK>();
		var capsule = go.GetComponent<CapsuleCollider>();
		// The centre is half the 1.8 height, so the capsule's bottom rests at the object's origin.
		capsule.center = new Vector3(0, 0.9f, 0);
		capsule.height = 1.8f;
		capsule.radius = 0.3f;
		player.bodyCollider = capsule;
		player.animator = go.GetComponent<Animator>();
		player.animator.runtimeAnimatorController = PlayerController();
		player.health = 100;
		player.armor = 100;
		player.currentHealth = 100;

		// The body turns as a whole (the animator's object); the spine bone takes the aim.
		player.transformToRotate = go.transform;
		player.aimHelperSpine = Child(go, "Spine").transform;
		player.aimHelper = Child(go, "AimHelper").transform;
		player.aimHelper.localPosition = new Vector3(0, 1.4f, 0);
		player.cameraParent = Child(go, "CameraParent").transform;
		player.cam = camera.transform;
		// CameraBehaviour follows index 0 normally (behind and above) and index 1 while aiming
		// (over the right shoulder). When aimIsRightSide is off, it mirrors index 1 to the left.
		player.camPivot = new[] { Child(go, "CamPivot").transform, Child(go, "CamPivotAim").transform };
		player.camPivot[0].localPosition = new Vector3(0, 2, -4);
		player.camPivot[1].localPosition = new Vector3(0.6f, 1.6f, -1.5f);
		player.hipsParent = Child(go, "Hips").transform;
		player.leftFoot = Child(go, "LeftFoot").transform;
		player.rightFoot = Child(go, "RightFoot").transform;
		player.bones = new List<Bone>();
		// Each ragdoll bone starts with a kinematic rigidbody and a disabled collider, so it plays
		// no part in physics until it is switched on.
		foreach (string bone in new[] { "Hips", "Spine", "Head" })
		{
			GameObject b = Child(player.hipsParent.gameObject, bone);
			var body = b.AddComponent<Rigidbody>();
			body.isKinematic = true;
			var col = b.AddComponent<SphereCollider>();
			col.enabled = false;
			player.bones.Add(new Bone { collider = col, rigibody = body, transform = b.transform });
		}
		// The panels are named after the player, for example "Player0Footer".
		player.panelFooter = Child(hud, name + "Footer");
		player.panelVehicle2 = Child(hud, name + "Vehicle");
		// The player starts with the pistol, stored with 48, and the baseball bat, stored with 1.
		player.startupWeapons = new Dictionary<WeaponID, int> { { WeaponID.Pistol, 48 }, { WeaponID.Baseball, 1 } };
		player.savedWeapons = new Dictionary<WeaponID, int>();
		player.allWeapons = new List<WeaponBase>();
		// The list is in enum order, and the enum values run from zero without gaps, so
		// allWeapons[(int)id] is that id's prefab.
		foreach (WeaponID id in System.Enum.GetValues(typeof(WeaponID))) player.allWeapons.Add(Files.GetObject<WeaponBase>("Weapons/" + id));
		player.prefabGrenade = Files.GetObject<WeaponBase>("Weapons/Grenade");
		player.immortalEffect = Add<ParticleSystem>(go, "ImmortalEffect");
		return player;
	}

	/// <summary>The player's animator controller: its states, their lengths, tags and events.</summary>
	static RuntimeAnimatorController PlayerController()
	{
		var c = new RuntimeAnimatorController();
		c.AddState("Grounded", 1f, loop: true);
		c.AddState("Hit", 0.5f, next: "Grounded");
		// All three one-shot states return to Grounded. Kick raises KickCallBack at 0.4 of its 0.8
		// seconds.
		c.AddState("Kick", 0.8f, next: "Grounded").AddEvent(new AnimationEvent(0.4f, "KickCallBack"));
		// Both get-up states share the WakeUp tag, so a single tag check covers either one.
		c.AddState("Get Up Front", 1.5f, tag: "WakeUp", next: "Grounded");
		c.AddState("Get Up Back", 1.5f, tag: "WakeUp", next: "Grounded");
		return c;
	}

	/// <summary>Sets the private [SerializeField] fields that the scene file holds.</summary>
	class SerializedFields
	{
		readonly object target;
		public SerializedFields(object target) { this.target = target; }
		/// <summary>
		/// GetField returns null for a name the target's type lacks, and the SetValue call on that
		/// null then throws. Public fields are also matched.
		/// </summary>
		public void Set(string field, object value)
			=> target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
				.SetValue(target, value);
	}
}
