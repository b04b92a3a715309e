/*
 * Relays trigger and enemy-death notifications: OnTrigger and OnEnemyDeath pass the value to every
 * subscribed handler, or do nothing when none are subscribed.
 */
using GameEngine;
using UnityEngine;
using System;

public class Events : MonoBehaviour {
	public Action<Triggers> Trigger;


    public void OnTrigger(Triggers value) {
        if (Trigger == null) return;
       
        Trigger(value);
    }

    public Action<NPCBase> EnemyDeath;

    public void OnEnemyDeath(NPCBase value) {
        if (EnemyDeath == null) return;

        EnemyDeath(value);
    }
}
