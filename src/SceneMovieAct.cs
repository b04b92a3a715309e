using UnityEngine;

/// <summary>
/// One act of an intro scene (a child object switched on while the act plays): how long it
/// lasts, a one-off sound after a delay, a caption shown from messageShowTime for
/// messageHideTime seconds, and its camera shots. Times are in seconds from the act's start.
/// </summary>
public class SceneMovieAct : MonoBehaviour
{
	public float actTime;

	[Header("Sound")]
	public AudioClip soundEffect;
	public float soundEffectDelay;

	[Header("Caption")]
	public string messageKey = string.Empty;
	public float messageShowTime;
	public float messageHideTime;

	public Types.SceneMovieCameras[] cameras;
}
