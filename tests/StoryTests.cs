// The intro, the tutorial and the story missions, StoryScene over the game scene.
using System.Collections.Generic;
using System.Linq;
using GameEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests
{
	/// <summary>The game scene with story scenes over it; returns the triggers fired from then on.</summary>
	static List<Triggers> Load(params string[] scenes)
	{
		GameScene.Register();
		Npcs.Register();
		StoryScene.Register();
		EngineHost.LoadScene(GameScene.NAME);
		// StartGame starts the survival mode: its enemy types, none spawned.
		GameScene.mode.characters = new[] { Npcs.Character(EnemyID.Zombie, NPCBase.BehaviorType.Aggro, 0), Npcs.Character(EnemyID.Gangster, NPCBase.BehaviorType.Aggro, 0) };
		GameScene.mode.CreateEnemiesList();
		foreach (string scene in scenes) SceneManager.LoadScene(scene, LoadSceneMode.Additive);
		var fired = new List<Triggers>();
		Engine.Events.Trigger += fired.Add;
		return fired;
	}

	/// <summary>Taps through a dialog: one phrase at a time, the last with the end text, then closed.</summary>
	static void Close(DialogSystem dialog)
	{
		Assert.True(dialog.gameObject.activeSelf);
		for (int i = 0; i < dialog.frases.Count; i++)
		{
			Assert.Equal(new[] { dialog.frases[i] }, dialog.frases.Where(f => f.activeSelf));
			Assert.Equal(i == dialog.frases.Count - 1, dialog.textEnd.activeSelf);
			Assert.NotEqual(dialog.textEnd.activeSelf, dialog.textNext.activeSelf);
			dialog.NextDialog();
		}
		Assert.False(dialog.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	static bool Loaded(string scene) => Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == scene);

	static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

	static void Kill(IEnumerable<NPCBase> npcs)
	{
		foreach (NPCBase npc in npcs) npc.Damage(10000, Engine.playerTransfrom, DamageTypes.Direct, npc.transform.position, 0);
	}

	[Fact]
	public void FirstLaunchPlaysTheTrainingActsThenStartsTheTutorial()
	{
		TestHost.Fresh();
		List<Triggers> fired = Load(StoryScene.INTRO);
		Transform camera = Engine.cameraTransform;
		Text caption = Object.FindObjectOfType<SCEventsManager>().systemMessage;

		EngineHost.Run(0.5f);
		Assert.All(StoryScene.playerInterface, go => Assert.False(go.activeSelf));
		Assert.False(Engine.cameraScript.enabled);
		Assert.True(StoryScene.movieInterface.activeSelf);
		Assert.False(StoryScene.acts[0].gameObject.activeSelf);

		EngineHost.Run(0.8f);   // act 0, its first shot moving to its end point, the caption up
		Assert.True(StoryScene.acts[0].gameObject.activeSelf);
		float toEnd = Vector3.Distance(camera.position, StoryScene.shotEnd.position);
		Assert.InRange(toEnd, 0.5f, Vector3.Distance(StoryScene.shotStart.position, StoryScene.shotEnd.position) - 0.5f);
		Assert.Equal("The city has gone mad.", caption.text);
		Assert.True(caption.gameObject.activeSelf);

		EngineHost.Run(1f);     // its second shot follows the player; the sound played once, the caption gone
		Assert.True(Near(Engine.playerTransfrom.position + new Vector3(0, 3, -5), camera.position));
		Assert.Equal(1, StoryScene.movieAudio.oneShotCount);
		Assert.False(caption.gameObject.activeSelf);

		EngineHost.Run(1.5f);   // act 1: a still shot stays put while the player moves
		Assert.False(StoryScene.acts[0].gameObject.activeSelf);
		Engine.playerTransfrom.position += new Vector3(5, 0, 0);
		EngineHost.Run(0.2f);
		Assert.True(Near(StoryScene.stillShot.position, camera.position));
		Assert.Equal("Find a weapon and stay alive.", caption.text);
		Assert.Equal(2, StoryScene.movieAudio.oneShotCount);
		Assert.Empty(fired);

		EngineHost.Run(2.5f);   // the last act ends: the fade, then the tutorial
		Assert.Equal(new[] { Triggers.StartTutorial }, fired);
		Assert.True(Preferences.GetBool("startScene"));
		Assert.All(StoryScene.playerInterface, go => Assert.True(go.activeSelf));
		Assert.True(Engine.cameraScript.enabled);
		Assert.False(StoryScene.movieInterface.activeSelf);
		Assert.False(StoryScene.movies);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void SkippingOrALaterLaunchGoesStraightToTheTutorialOrTheGame()
	{
		foreach (bool tutorialDone in new[] { false, true })
		{
			// Skipped in act 0: the game at once, or the tutorial after the fade.
			TestHost.Fresh();
			Preferences.SetBool("tutorial_completed", tutorialDone);
			List<Triggers> fired = Load(StoryScene.INTRO);
			EngineHost.Run(1.5f);
			StoryScene.movies.CancelScene();
			Assert.Equal(tutorialDone ? new[] { Triggers.StartGame } : new Triggers[0], fired);
			Assert.All(StoryScene.playerInterface, go => Assert.True(go.activeSelf));
			Assert.True(Preferences.GetBool("startScene"));
			EngineHost.Run(5f);
			Assert.Equal(new[] { tutorialDone ? Triggers.StartGame : Triggers.StartTutorial }, fired);
			Assert.False(StoryScene.movies);

			// A later launch: no intro, the same hand-over after the fade.
			TestHost.Fresh();
			Preferences.SetBool("tutorial_completed", tutorialDone);
			Preferences.SetBool("startScene", true);
			fired = Load(StoryScene.INTRO);
			EngineHost.Run(1.5f);
			Assert.Equal(new[] { tutorialDone ? Triggers.StartGame : Triggers.StartTutorial }, fired);
			Assert.All(StoryScene.playerInterface, go => Assert.True(go.activeSelf));
			Assert.False(StoryScene.acts[0].gameObject.activeSelf);
			Assert.Empty(EngineHost.errors);
		}
	}

	[Fact]
	public void TheTutorialRunsItsDialogsCarsRampagePointAndGunShopToItsEnd()
	{
		TestHost.Fresh();
		List<Triggers> fired = Load(StoryScene.TUTORIAL);
		SpawnEnemyByPoints tutorial = StoryScene.tutorial;
		DialogSystem[] dialogs = StoryScene.tutorialDialogs;
		EngineHost.Run(0.5f);

		Engine.Events.OnTrigger(Triggers.StartTutorial);
		fired.Clear();
		Assert.True(Engine.Tutorial.group.activeSelf);
		Assert.True(tutorial.wall.activeSelf);
		Assert.Equal(2, Engine.Status.enemiesCount);
		Assert.Equal(0f, Time.timeScale);
		EngineHost.Run(0.1f);
		Close(dialogs[0]);
		Assert.True(tutorial.tutorialCars.activeSelf);

		EngineHost.Run(0.1f);   // both tutorial cars blown up: the wall drops, dialog 1
		foreach (VehicleBase car in StoryScene.cars) car.Damage(1000, Engine.playerTransfrom, DamageTypes.Direct, car.transform.position, 0);
		EngineHost.Run(9f);
		Assert.False(tutorial.wall.activeSelf);
		Close(dialogs[1]);
		Assert.True(StoryScene.rampage.points[0].gameObject.activeSelf);
		Assert.True(tutorial.wall2.activeSelf);

		EngineHost.Run(3f);     // the 10 s of play are up: the game starts, the hints go
		Assert.Equal(new[] { Triggers.StartGame }, fired);
		Assert.False(Engine.Tutorial.group.activeSelf);

		StoryScene.rampage.MissionComplete();   // the rampage point's mission won: dialog 2 after 3 s
		EngineHost.Run(3.5f);
		Close(dialogs[2]);
		Assert.True(tutorial.gunShopPoint.activeSelf);
		Assert.All(tutorial.gunShopDoor, door => Assert.False(door.activeSelf));
		Assert.False(tutorial.wall2.activeSelf);

		Engine.playerTransfrom.position = tutorial.gunShopPoint.transform.position;
		EngineHost.Run(0.1f);
		Assert.False(tutorial.gunShopPoint.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		EngineHost.Run(0.1f);
		Close(dialogs[3]);
		Assert.True(Preferences.GetBool("tutorial_completed"));
		Assert.Equal(1, PlayerPrefs.GetInt("numMission"));
		EngineHost.Run(0.1f);
		Assert.True(Loaded("HUDReward"));
		Assert.Equal(new[] { Triggers.StartGame }, fired);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void EveryTutorialEnemyDeadStartsTheGameOnce()
	{
		TestHost.Fresh();
		List<Triggers> fired = Load(StoryScene.TUTORIAL);
		EngineHost.Run(0.5f);
		Engine.Events.OnTrigger(Triggers.StartTutorial);
		fired.Clear();
		EngineHost.Run(0.1f);
		Close(StoryScene.tutorialDialogs[0]);

		Kill(StoryScene.tutorialEnemies);
		EngineHost.Run(3f);
		Assert.Equal(new[] { Triggers.StartGame }, fired);
		Assert.False(Engine.Tutorial.group.activeSelf);
		Assert.True(StoryScene.rampage.points[0].gameObject.activeSelf);
		EngineHost.Run(10f);    // the tutorial's timer does not start it again
		Assert.Equal(new[] { Triggers.StartGame }, fired);
		Assert.Empty(EngineHost.errors);
	}

	[Fact]
	public void AfterTheTutorialTheFirstStoryMissionRunsItsStepsToTheReward()
	{
		TestHost.Fresh();
		Preferences.SetBool("tutorial_completed", true);
		Load(StoryScene.MISSIONS);
		Mission mission = StoryScene.mission;
		DialogSystem[] dialogs = StoryScene.missionDialogs;

		EngineHost.Run(9.5f);
		Assert.False(dialogs[0].gameObject.activeSelf);
		EngineHost.Run(0.7f);
		Close(dialogs[0]);
		Assert.True(mission.firstMissionPoint.activeSelf);

		Engine.playerTransfrom.position = mission.firstMissionPoint.transform.position;
		EngineHost.Run(0.1f);
		Assert.False(mission.firstMissionPoint.activeSelf);
		Assert.False(dialogs[1].gameObject.activeSelf);
		EngineHost.Run(1.1f);
		Assert.Equal(Game.TypeGame.Story, Game.currentTypeGame);
		Close(dialogs[1]);
		Assert.True(mission.firstEnemyWave.activeSelf);

		EngineHost.Run(0.1f);
		Kill(StoryScene.firstWave);
		EngineHost.Run(3.2f);
		Close(dialogs[2]);
		Assert.True(mission.secondEnemyWave.activeSelf);

		// The kill count started again from zero: three kills are not enough.
		EngineHost.Run(0.1f);
		Kill(StoryScene.secondWave.Take(3));
		EngineHost.Run(3.5f);
		Assert.False(dialogs[3].gameObject.activeSelf);
		Kill(StoryScene.secondWave.Skip(3));
		EngineHost.Run(3.2f);
		Assert.Equal(Game.TypeGame.Wave, Game.currentTypeGame);
		Close(dialogs[3]);
		EngineHost.Run(0.1f);
		Assert.Same(ModeDataSurvival.waves[16], SettingsManager.waveForReward);
		Assert.Same(ModeDataSurvival.waves[16], GameScene.mode.wave);
		Assert.True(Loaded("HUDReward"));

		// The next mission's object: its dialog 0 after 10 s, a later step after its delay.
		StoryScene.mission1.gameObject.SetActive(true);
		EngineHost.Run(10.2f);
		Assert.True(StoryScene.mission1Dialogs[0].gameObject.activeSelf);
		StoryScene.mission1.MissionLogic(2, 1f);
		EngineHost.Run(1.1f);
		Assert.True(StoryScene.mission1Dialogs[1].gameObject.activeSelf);
		Assert.Empty(EngineHost.errors);
	}
}
