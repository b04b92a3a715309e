using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game event hub: the player's death event, the countdown before a wave and on-screen system
/// captions. The countdown and the captions run in game time (Time.deltaTime), so they wait
/// while the game is paused.
/// </summary>
public class SCEventsManager : MonoBehaviour
{
	public delegate void PlayerDie(bool dead);

	/// <summary>
	/// Raised by EventPlayerDie.
	/// </summary>
	public static event PlayerDie OnPlayerDie;

	[Header("Countdown")]
	public Text countdownMessage;
	public Text countdownTime;

	[Header("System message")]
	public Text systemMessage;

	private Coroutine countdown;
	private Coroutine caption;

	public static void EventPlayerDie(bool dead)
	{
		if (OnPlayerDie != null)
		{
			OnPlayerDie(dead);
		}
	}

	/// <summary>
	/// Shows message (a language key, or the text itself when there is no such key) with the
	/// seconds left, and calls callback when they have run out. A new countdown replaces a
	/// running one, whose callback is then not called.
	/// </summary>
	public void EventCountdown(string message, float seconds, Action callback)
	{
		if (countdown != null)
		{
			StopCoroutine(countdown);
		}
		countdown = StartCoroutine(CountdownProcess(Localization.value(message, message), seconds, callback));
	}

	private IEnumerator CountdownProcess(string message, float seconds, Action callback)
	{
		countdownMessage.text = message;
		countdownMessage.gameObject.SetActive(true);
		countdownTime.gameObject.SetActive(true);
		float left = seconds;
		while (left > 0f)
		{
			countdownTime.text = Mathf.CeilToInt(left).ToString();
			yield return null;
			left -= Time.deltaTime;
		}
		countdownMessage.gameObject.SetActive(false);
		countdownTime.gameObject.SetActive(false);
		countdown = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Shows message as a system caption for time seconds; a new caption replaces the shown one.
	/// </summary>
	public void EventSystem(string message, float time)
	{
		if (caption != null)
		{
			StopCoroutine(caption);
		}
		caption = StartCoroutine(CaptionProcess(message, time));
	}

	private IEnumerator CaptionProcess(string message, float time)
	{
		systemMessage.text = message;
		systemMessage.gameObject.SetActive(true);
		yield return new WaitForSeconds(time);
		systemMessage.gameObject.SetActive(false);
		caption = null;
	}
}
