/*
 * Police run away on vehicle or hit events; shooting picks RunAway or Ducking at random; other
 * events give Idle.
 */
using UnityEngine;

public class AIReactionPolice : AIReaction {
	public override AIBase.Behavior Execute(AIBase.Events type, AIBase.Behavior behavior) {

		switch(type) {
			// Integer Random.Range gives 1 to 99, so 80 of 99 values pick RunAway.
			case AIBase.Events.Shooting:
				int chance = Random.Range(1, 100);

				if (chance <= 80) {
					return AIBase.Behavior.RunAway;
				} else {
					return AIBase.Behavior.Ducking;
				}
			case AIBase.Events.ThrownFromVehicle:
				return AIBase.Behavior.RunAway;
			case AIBase.Events.HitByVehicle:
				return AIBase.Behavior.RunAway;
			case AIBase.Events.HitByHitByLiving:
				return AIBase.Behavior.RunAway;
		}

		return AIBase.Behavior.Idle;
	}
}
