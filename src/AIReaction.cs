/*
 * Base reaction mapping every event to Idle; subclasses override Execute.
 */
using UnityEngine;

public class AIReaction : MonoBehaviour {
	public virtual AIBase.Behavior Execute(AIBase.Events type, AIBase.Behavior behavior) {
		return AIBase.Behavior.Idle;
	}
}
