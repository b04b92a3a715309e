/*
 * Plays the attached AudioSource once, scheduled on the DSP clock a random delay from time later.
 */
using UnityEngine;
using GameEngine;

public class Sirena : MonoBehaviour {

    public MinMax time = new MinMax(180,800);
    
	// Use this for initialization
	void Start () {
        AudioSource audio = GetComponent<AudioSource>();
        audio.PlayScheduled(AudioSettings.dspTime + time.random);
	}
}
