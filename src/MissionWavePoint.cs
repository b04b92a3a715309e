/*
 * Starts the next survival wave each time the player enters this trigger.
 */
using UnityEngine;
using DraveLio;

public class MissionWavePoint : MonoBehaviour {

    private ModeSurvival modeSurvival;

    void Start()
    {
        modeSurvival = FindObjectOfType<ModeSurvival>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            modeSurvival.NextWave();
        }
    }
}
