/*
 * Opens a settings screen by loading build-index scene 2 additively over the current scene, and
 * closes it by unloading that scene asynchronously.
 */
using GameEngine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameMenu : MonoBehaviour
{
    public AudioSource clickSound;

    [Header("Components")]
    public AudioMixer mixer;
    public Slider formMusic;
    public Slider formVolume;
    public Slider formSensitivity;
    public Slider formBrightness;
    public void LoadSettings()
    {
        SceneManager.LoadScene(2, LoadSceneMode.Additive);
    }
    public void CloseSettings()
    {
        // Unloading by index assumes LoadSettings already loaded scene 2.
        SceneManager.UnloadSceneAsync(2);
    }
}
