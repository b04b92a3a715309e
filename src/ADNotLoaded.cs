/*
 * Two seconds of unscaled time after it starts, this clears ADManager's visibility flag and
 * unloads the additive ADNotLoaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DraveLio;

public class ADNotLoaded : MonoBehaviour {
    private float timer;

    void Start ()
    {
        // Unscaled time keeps the countdown running while timeScale is zero.
        timer = Time.unscaledTime + 2;
    }
	
	void Update ()
    {
		if (Time.unscaledTime > timer)
        {
            ADManager.ADNotLoadedVisible = false;
            SceneManager.UnloadSceneAsync("ADNotLoaded");
        }
	}
}
