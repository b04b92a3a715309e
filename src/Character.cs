/*
 * Manages a humanoid's health values and its switch between animated and ragdoll states. The bone
 * list supplies the colliders and rigidbodies that ToggleRagdoll enables or freezes, that AddForce
 * pushes with the same force each, and that DrawBloodOnGround casts from. Awake copies the maximum
 * health into currentHealth and caches the Animator.
 */
using UnityEngine;
using System.Collections.Generic;
using GameEngine;
using Sirenix.OdinInspector;

public class Character : SerializedMonoBehaviour {
	public static int ANIM_TAG_WAKEUP = Animator.StringToHash("WakeUp");

	[RangeAttribute(1, 1000)]
	public float health = 100;

	[RangeAttribute(1, 1000)]
	public float armor = 100;

	[HideInInspector]
	public float currentHealth;

	public float currentArmor;

	[HideInInspector]
	public bool dead;

	public Collider bodyCollider;

	[HideInInspector]
	public Animator animator;

	[HideInInspector]
	public bool isRagdoll;

	[HideInInspector]
	public bool ragdollProcess;

	float ragdollBlendTime;

	public List<Bone> bones = new List<Bone>();

	//

	public void ResetBones() {
		for(int i = 0; i < bones.Count; i++) {
			Bone bone = bones[i];
		}
	}

	//

	public void MovePositionToBones() {
		transform.position = animator.GetBoneTransform(HumanBodyBones.Hips).position;
	}

	//

	public void ToggleColliders(bool value) {
		for(int i = 0; i < bones.Count; i++) {
			bones[i].collider.enabled = value;
		}
	}

	//

	public void ToggleKinematics(bool value) {
		for(int i = 0; i < bones.Count; i++) {
			bones[i].rigibody.isKinematic = value;
			// Velocity is zeroed on every toggle so bones don't carry earlier motion into the new
			// state.
			bones[i].rigibody.velocity    = Vector3.zero;
		}
	}

	public bool IsFaceToGround() {
		return true;
	}

	//

	public void ToggleRagdoll(bool value) {
		// Requesting the current state does nothing.
		if (isRagdoll == value) {
			return;
		}

		if (value) {
			animator.enabled     = false;
			bodyCollider.enabled = false;

			ToggleColliders(true);
			ToggleKinematics(false);
		} else {
			// The root moves to the hips before the animator resumes, so the animated body appears
			// where the ragdoll came to rest.
			MovePositionToBones();

			animator.enabled     = true;

			ToggleKinematics(true);
			ToggleColliders(false);
			bodyCollider.enabled = true;
		}

		isRagdoll = value;
	}

	//

	public void AddForce(Vector3 value, ForceMode mode = ForceMode.Force) {
		for(int i = 0; i < bones.Count; i++) {
			bones[i].rigibody.AddForce(value, mode);
		}
	}

	//

	public void DrawBloodOnGround() {
		// Needs at least three bones, since it casts from bones[2].
		RaycastHit hit;

		// Casts down up to 10 units from the third bone, hitting only the ground layer; the effect is
		// lifted 0.025 to sit above the surface.
		if (Physics.Raycast(bones[2].transform.position, -Vector3.up, out hit, 10, 1 << Engine.LAYER_GROUND)) {
			SCPoolEffects.Spawn ("DeadEffect", hit.point + new Vector3(0, 0.025f, 0));
		}

	}

	public virtual void Awake() {
		currentHealth = health;

		animator    = GetComponent<Animator>();
	}
}
