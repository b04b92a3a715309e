// Shared by the tests: a fresh engine, prefs in a temporary file, and the example's game scene.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// <summary>Forgets every object and asset and starts from empty prefs in a temporary file.</summary>
	public static void Fresh()
	{
		EngineHost.Reset();
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName(), "prefs.txt");
	}

	/// <summary>Loads the example's game scene and runs its first frames.</summary>
	public static void StartGame(float seconds = 1f)
	{
		GameScene.Register();
		EngineHost.LoadScene(GameScene.NAME);
		EngineHost.Run(seconds);
	}
}
