/*
 * Decides at startup whether to show the intro cutscene, and manages the switch between cutscene
 * and player control. On a first run it hides the player UI, turns off the player camera script,
 * shows the cutscene UI and plays the "Training" scene. A stored flag skips all this on later
 * runs. CancelScene skips a running scene. Whether the cutscene is skipped or ends, the player is
 * restored and the tutorial or the game starts.
 */
using System;
using UnityEngine;

public class SceneMovies : MonoBehaviour
{
	public delegate void SceneMovieStart(SceneMovieData sceneData);

	public delegate void SceneMovieEnd(SceneMovieData sceneData);

	public static SceneMovies instance;

	private static SceneMovieData[] scenes;

	private static GameObject[] playerInterface;

	public bool skipOnStart;

	public GameObject sceneMovieInterface;

	private static GameObject _interface;

	public static event SceneMovieStart OnSceneMovieStart;

	public static event SceneMovieEnd OnSceneMovieEnd;

	private void Awake()
	{
		// Static copies let the static Play, EnablePlayer and DisablePlayer work without a
		// reference to this object.
		SceneMovies.instance = this;
		SceneMovies.scenes = base.GetComponentsInChildren<SceneMovieData>();
		SceneMovies._interface = this.sceneMovieInterface;
	}

	public void CancelScene()
	{
		GameEngine.Engine.UI.FadeOut(0.5f, delegate
		{
			if (!Preferences.GetBool("tutorial_completed"))
			{
				GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartTutorial);
			}
		});
		AppMetrica.Instance.ReportEvent("Пропустил туториал");
		EnablePlayer();
		Preferences.SetBool("startScene", true);
		// When the tutorial is done, StartGame fires right away, not after the fade.
		if (!Preferences.GetBool("tutorial_completed"))
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartGame);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Start()
	{
		// The flag is set when a movie ends or is skipped.
		this.skipOnStart = Preferences.GetBool("startScene");
		if (this.skipOnStart)
		{
			GameEngine.Engine.UI.FadeOut(0.5f, delegate
			{
				if (!Preferences.GetBool("tutorial_completed"))
				{
					GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartTutorial);
				}
				else
				{
					GameEngine.Engine.Events.OnTrigger(GameEngine.Triggers.StartGame);
				}
			});
			return;
		}
		AppMetrica.Instance.ReportEvent("Игра загружена");
		SceneMovies.DisablePlayer();
		SceneMovies._interface.SetActive(value: true);
		SceneMovies.Play("Training");
	}

	public static void EnablePlayer()
	{
		// Relies on DisablePlayer having filled playerInterface first.
		for (int i = 0; i < SceneMovies.playerInterface.Length; i++)
		{
			SceneMovies.playerInterface[i].SetActive(value: true);
		}
		Links.playerCameraScript.enabled = true;
		SceneMovies._interface.SetActive(value: false);
	}

	public static void DisablePlayer()
	{
		SceneMovies.playerInterface = GameObject.FindGameObjectsWithTag("PlayerInterface");
		for (int i = 0; i < SceneMovies.playerInterface.Length; i++)
		{
			SceneMovies.playerInterface[i].SetActive(value: false);
		}
		Links.playerCameraScript.enabled = false;
	}

	public static void Play(string SceneName)
	{
		// Every scene whose name matches is played, not just the first.
		for (int i = 0; i < SceneMovies.scenes.Length; i++)
		{
			if (SceneName.Equals(SceneMovies.scenes[i].SceneName))
			{
				SceneMovies.scenes[i].Play();
			}
		}
	}

	public static void EventSceneMovieStart(SceneMovieData sceneData)
	{
		// With no subscribers this does nothing.
		if (SceneMovies.OnSceneMovieStart != null)
		{
			SceneMovies.OnSceneMovieStart(sceneData);
		}
	}

	public static void EventSceneMovieEnd(SceneMovieData sceneData)
	{
		if (SceneMovies.OnSceneMovieEnd != null)
		{
			SceneMovies.OnSceneMovieEnd(sceneData);
		}
	}
}
