/*
 * Plays sound effects through one shared AudioSource, made on first use, sent to the SFX mixer
 * group and kept across scene loads.
 */
using DG.Tweening;
using UnityEngine;

public class Audio2D {
	private static AudioSource audio;

	static Audio2D() {
		GameObject obj = new GameObject("Audio2D");
		audio = obj.AddComponent<AudioSource>();
	    audio.playOnAwake = false;
	    audio.outputAudioMixerGroup = Caching.audioGroupSFX;
		Object.DontDestroyOnLoad(obj);
	}

	public static void Play(AudioClip value, float volume = 1.0f) {
	    audio.PlayOneShot(value, volume);
	}
}
