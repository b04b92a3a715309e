/*
 * Holds waypoints authored as offsets from this object and converts them to world points in Awake
 * for AIBase to follow.
 */
using UnityEngine;

public class AIPath : MonoBehaviour {
	// Default Properties
	public bool  gizmos = true;
	public Color32 gizmosColor = new Color32(0, 0, 0, 255);
	public Vector3[] localPatch;

	//

	[HideInInspector]
	public int length {
		get;
		private set;
	}

	//

	[HideInInspector]
	public Vector3[] patch;

	//

	void OnDrawGizmos() {
		if (gizmos && localPatch.Length > 0) {

			for(int i = 0; i < localPatch.Length; i++) {
				Gizmos.color = gizmosColor;
				Gizmos.DrawCube(transform.position + localPatch[i], new Vector3(0.5f, 0.5f, 0.5f));
			}
		}
	}

	//

	void Awake() {
		// Offsets are baked against the position at Awake, so later moves don't shift patch; a
		// large enough existing array is reused.
		length = localPatch.Length;

		if (patch == null || patch.Length < length) {
			patch = new Vector3[length];
		}

		for(int i = 0; i < length; i++) {
			patch[i] = localPatch[i] + transform.position;
		}

	}

}
