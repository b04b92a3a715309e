// Test scenes for the story: the intro cutscene, the tutorial mission and the story missions,
// the objects the game's scene holds for them, each built as a scene loaded over the game scene
// (additive). Call Register after GameScene.Register and Npcs.Register.
using System.Collections.Generic;
using GameEngine;
using UnityEngine;

/// <summary>
/// Builds each story scene's objects and keeps them in static fields so tests can reach them; each
/// builder overwrites these fields every time it runs.
/// </summary>
public static class StoryScene
{
	/// <summary>
	/// The names under which the three scene builders are registered.
	/// </summary>
	public const string INTRO = "Intro", TUTORIAL = "Tutorial", MISSIONS = "Missions";

	// The intro.
	public static GameObject[] playerInterface;
	/// <summary>
	/// Built inactive and handed to SceneMovies as its movie interface.
	/// </summary>
	public static GameObject movieInterface;
	public static SceneMovies movies;
	public static SceneMovieAct[] acts;
	public static Transform shotStart, shotEnd, stillShot;
	public static AudioSource movieAudio;
	// The tutorial.
	public static SpawnEnemyByPoints tutorial;
	public static ModeRampage rampage;
	public static DialogSystem[] tutorialDialogs;
	/// <summary>
	/// Built under the TutorialCars holder, which starts inactive, so the cars stay inactive in the
	/// hierarchy until it is switched on.
	/// </summary>
	public static VehicleBase[] cars;
	public static GunShopPoint gunShop;
	public static NPCBase[] tutorialEnemies;
	// The story missions.
	public static MissionController controller;
	public static Mission mission;
	public static Mission1 mission1;
	public static DialogSystem[] missionDialogs, mission1Dialogs;
	public static MissionPoint missionPoint;
	/// <summary>
	/// Four enemies each, held under wave objects that start inactive.
	/// </summary>
	public static NPCBase[] firstWave, secondWave;

	public static void Register()
	{
		EngineHost.RegisterScene(INTRO, 10, Intro);
		EngineHost.RegisterScene(TUTORIAL, 11, Tutorial);
		EngineHost.RegisterScene(MISSIONS, 12, Missions);
	}

	/// <summary>
	/// The position is set after parenting and in world space, so it does not depend on where the
	/// parent is; a child built with the default lands at the world origin. A null parent leaves
	/// the object at the scene root. SetActive comes last, so an inactive object is still fully
	/// placed.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 position = default(Vector3), bool active = true)
	{
		var go = new GameObject(name);
		if (parent) go.transform.SetParent(parent.transform, false);
		go.transform.position = position;
		go.SetActive(active);
		return go;
	}

	static void Intro()
	{
		// Tagged PlayerInterface so they can be found by tag, as the player tests find their
		// Buttons object.
		playerInterface = new[] { Child(null, "Joystick"), Child(null, "Buttons") };
		foreach (GameObject go in playerInterface) go.tag = "PlayerInterface";
		movieInterface = Child(null, "MovieInterface", active: false);

		// Unlike the player tests' holder, this SceneMovies is left active and enabled.
		var root = new GameObject("SceneMovies");
		movies = root.AddComponent<SceneMovies>();
		movies.sceneMovieInterface = movieInterface;
		GameObject training = Child(root, "Training");
		// The audio source sits on the same object as the SceneMovieData that holds the acts.
		movieAudio = training.AddComponent<AudioSource>();
		SceneMovieData data = training.AddComponent<SceneMovieData>();
		shotStart = Child(root, "ShotStart", new Vector3(0, 10, -20)).transform;
		shotEnd = Child(root, "ShotEnd", new Vector3(0, 5, -10)).transform;
		stillShot = Child(root, "StillShot", new Vector3(30, 8, 30)).transform;
		// Act 0: a shot moving to its end point, then one following the player; act 1: a still shot.
		acts = new[]
		{
			Act(training, "Act0", "Training1", new Types.SceneMovieCameras { startPoint = shotStart, endPoint = shotEnd, timeToNextCamera = 1f, cameraSpeed = 1f },
				new Types.SceneMovieCameras { startPointOnPlayer = true, startPointOnPlayerOffset = new Vector3(0, 3, -5), startPointOnPlayerRotation = new Vector3(20, 0, 0) }),
			Act(training, "Act1", "Training2", new Types.SceneMovieCameras { startPoint = stillShot }),
		};
		// The same array instance is kept in acts and in data.acts.
		data.acts = acts;
	}

	/// <summary>
	/// Each act is an inactive child of the movie data's object, with the cameras kept in the order
	/// given and the caption argument used as its message key.
	/// </summary>
	static SceneMovieAct Act(GameObject parent, string name, string caption, params Types.SceneMovieCameras[] cameras)
	{
		SceneMovieAct act = Child(parent, name, active: false).AddComponent<SceneMovieAct>();
		act.actTime = 2f;
		// A fresh clip named after the act, for example "Act0Sound".
		act.soundEffect = new AudioClip { name = name + "Sound" };
		act.soundEffectDelay = 0.5f;
		act.messageKey = caption;
		act.messageShowTime = 0.2f;
		act.messageHideTime = 1f;
		act.cameras = cameras;
		return act;
	}

	/// <summary>
	/// Makes count inactive dialogs named prefix plus index, numbered upward from firstNumber; for
	/// example, 4 from 1 gives Dialog0 to Dialog3 numbered 1 to 4. Each has three inactive phrases,
	/// an active TextNext and an inactive TextEnd.
	/// </summary>
	static DialogSystem[] Dialogs(GameObject parent, string prefix, int count, int firstNumber)
	{
		var dialogs = new DialogSystem[count];
		for (int i = 0; i < count; i++)
		{
			DialogSystem dialog = Child(parent, prefix + i, active: false).AddComponent<DialogSystem>();
			dialog.numDialog = firstNumber + i;
			dialog.frases = new List<GameObject>();
			for (int f = 0; f < 3; f++) dialog.frases.Add(Child(dialog.gameObject, "Phrase" + f, active: false));
			dialog.textNext = Child(dialog.gameObject, "TextNext");
			dialog.textEnd = Child(dialog.gameObject, "TextEnd", active: false);
			dialogs[i] = dialog;
		}
		return dialogs;
	}

	static NPCBase[] Enemies(GameObject parent, params Vector3[] positions)
	{
		// With a start count of 0, the type asks for no instances of its own; only the copies made
		// here exist.
		CharacterData data = Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Static, 0);
		var list = new NPCBase[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			list[i] = Object.Instantiate(data.models[0], positions[i], Quaternion.identity);
			// Reparented keeping the world position, so each enemy stays where it was placed.
			list[i].transform.SetParent(parent.transform, true);
			list[i].canRespawn = false;
			// The model prefab is saved inactive, so each copy is switched on here; under an
			// inactive parent it still stays inactive in the hierarchy.
			list[i].gameObject.SetActive(true);
		}
		return list;
	}

	/// <summary>
	/// An object with a 4 by 4 by 4 trigger box at the given world position.
	/// </summary>
	static GameObject Trigger(GameObject parent, string name, Vector3 position, bool active)
	{
		GameObject go = Child(parent, name, position, active);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4, 4, 4);
		return go;
	}

	static void Tutorial()
	{
		var root = new GameObject("TutorialMission");
		tutorial = root.AddComponent<SpawnEnemyByPoints>();
		tutorial.wall = Child(root, "Wall", active: false);
		tutorial.wall2 = Child(root, "Wall2", active: false);
		// The two enemy points sit at the same positions as the two tutorial enemies built next.
		tutorial.list = new[] { Child(root, "EnemyPoint0", new Vector3(-60, 0, -60)).AddComponent<EnemyPoint>(),
			Child(root, "EnemyPoint1", new Vector3(-65, 0, -60)).AddComponent<EnemyPoint>() };
		tutorialEnemies = Enemies(root, new Vector3(-60, 0, -60), new Vector3(-65, 0, -60));
		foreach (NPCBase npc in tutorialEnemies) npc.isTutorialBots = true;
		tutorialDialogs = Dialogs(root, "Dialog", 4, 1);
		// Holds the same objects as tutorialDialogs, in the same order.
		tutorial.dialogs = new List<GameObject>(System.Array.ConvertAll(tutorialDialogs, d => d.gameObject));
		tutorial.tutorialCars = Child(root, "TutorialCars", active: false);
		cars = new[] { Car(tutorial.tutorialCars, new Vector3(60, 0, 60)), Car(tutorial.tutorialCars, new Vector3(70, 0, 60)) };
		// An inactive trigger at (0, 0, 40) that carries the gun shop point.
		tutorial.gunShopPoint = Trigger(root, "GunShopPoint", new Vector3(0, 0, 40), false);
		gunShop = tutorial.gunShopPoint.AddComponent<GunShopPoint>();
		tutorial.gunShopDoor = new List<GameObject> { Child(root, "GunShopDoor0"), Child(root, "GunShopDoor1") };

		rampage = Child(root, "Rampage").AddComponent<ModeRampage>();
		// GameScene.mode is read when this builder runs, so the game scene must already be built.
		rampage.modeSurvival = GameScene.mode;
		rampage.timerObj = Child(rampage.gameObject, "Timer", active: false);
		rampage.timerText = rampage.timerObj.AddComponent<UnityEngine.UI.Text>();
		rampage.startFrase = Child(rampage.gameObject, "StartFrase", active: false);
		rampage.bots = new List<NPCBase>();
		rampage.allBots = new List<NPCBase>();
		// The spawn lists start empty, so the mode has no spawn points.
		rampage.spawnFirstMissionPoints = new List<Transform>();
		rampage.spawnEnemyBazaPoints = new List<Transform>();
		rampage.spawnEnemySkatePoints = new List<Transform>();
		rampage.points = new List<MissionRampagePoint>();
		for (int i = 0; i < 2; i++)
		{
			// Two inactive points at (-30, 0, 0) and (-30, 0, 30); only point 0 is marked as the
			// first mission's.
			MissionRampagePoint point = Child(rampage.gameObject, "RampagePoint" + i, new Vector3(-30, 0, 30 * i), false).AddComponent<MissionRampagePoint>();
			point.id = i;
			point.isFirstMission = i == 0;
			point.bots = new List<NPCBase>();
			rampage.points.Add(point);
		}
	}

	/// <summary>A tutorial car (a bike body: no car physics needed) that counts for the tutorial when it blows up.</summary>
	static VehicleBase Car(GameObject parent, Vector3 position)
	{
		// Built active but under the inactive TutorialCars holder.
		GameObject go = Child(parent, "TutorialCar", position);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 2);
		go.AddComponent<BikeComponents>();
		go.AddComponent<BikeControl>();
		VehicleBase car = go.AddComponent<VehicleBase>();
		car.type = VehicleBase.VehicleType.Bike;
		car.isTutorialCar = true;
		// A single destroy place at the world origin.
		car.destroyPlaces = new[] { Vector3.zero };
		GameObject destroy = Child(go, "VehicleDestroy");
		// The three destroy effects are built inactive under VehicleDestroy.
		foreach (string effect in new[] { "DestroySmoke", "DestroyFire", "DestroyExplosion" }) Child(destroy, effect, active: false);
		return car;
	}

	static void Missions()
	{
		var root = new GameObject("Missions");
		controller = root.AddComponent<MissionController>();
		mission = Child(root, "Mission0").AddComponent<Mission>();
		mission.numMission = 0;
		// Dialog0 to Dialog3, numbered 0 to 3.
		missionDialogs = Dialogs(mission.gameObject, "Dialog", 4, 0);
		mission.dialogs = new List<GameObject>(System.Array.ConvertAll(missionDialogs, d => d.gameObject));
		// An inactive trigger at (0, 0, -40); its MissionPoint is linked back to mission 0.
		mission.firstMissionPoint = Trigger(mission.gameObject, "MissionPoint", new Vector3(0, 0, -40), false);
		missionPoint = mission.firstMissionPoint.AddComponent<MissionPoint>();
		missionPoint.myMission = mission;
		mission.firstEnemyWave = Child(mission.gameObject, "FirstWave", active: false);
		// Four enemies 2 units apart along x at z -50, from x 50 to 56; the second wave mirrors
		// them from x -50 to -56.
		firstWave = Enemies(mission.firstEnemyWave, new Vector3(50, 0, -50), new Vector3(52, 0, -50), new Vector3(54, 0, -50), new Vector3(56, 0, -50));
		mission.secondEnemyWave = Child(mission.gameObject, "SecondWave", active: false);
		secondWave = Enemies(mission.secondEnemyWave, new Vector3(-50, 0, -50), new Vector3(-52, 0, -50), new Vector3(-54, 0, -50), new Vector3(-56, 0, -50));
		// Only mission 0 is in the controller's list; Mission1 is not added.
		controller.missions = new List<Mission> { mission };

		// The next story mission's object, switched on when that mission is played.
		mission1 = Child(root, "Mission1", active: false).AddComponent<Mission1>();
		// Two dialogs, numbered 0 and 1.
		mission1Dialogs = Dialogs(mission1.gameObject, "Dialog", 2, 0);
		mission1.dialogs = new List<GameObject>(System.Array.ConvertAll(mission1Dialogs, d => d.gameObject));
		// A plain inactive object, with no trigger box or MissionPoint component.
		mission1.firstMissionPoint = Child(mission1.gameObject, "MissionPoint1", active: false);
	}
}
