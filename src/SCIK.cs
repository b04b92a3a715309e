using UnityEngine;

/// <summary>
/// Hand IK of a character holding a weapon: while active, after the animation has posed the body
/// each frame, the hand bones are put on the held weapon's grip points (the left hand only when
/// the weapon is held with both hands). The AI turns it on and off for its own weapon.
/// </summary>
public class SCIK : MonoBehaviour
{
	public bool active;

	[Header("Hand bones of the rig")]
	public Transform leftHandBone;
	public Transform rightHandBone;

	Transform leftHandTarget;
	Transform rightHandTarget;
	bool useLeftHand;

	/// <summary>Takes the weapon's grip points; enable turns the IK on at once.</summary>
	public void SetHands(Transform left, Transform right, bool usingLeftHand, bool enable)
	{
		leftHandTarget = left;
		rightHandTarget = right;
		useLeftHand = usingLeftHand;
		active = enable;
	}

	void LateUpdate()
	{
		if (!active)
		{
			return;
		}
		if (rightHandBone && rightHandTarget)
		{
			rightHandBone.position = rightHandTarget.position;
			rightHandBone.rotation = rightHandTarget.rotation;
		}
		if (useLeftHand && leftHandBone && leftHandTarget)
		{
			leftHandBone.position = leftHandTarget.position;
			leftHandBone.rotation = leftHandTarget.rotation;
		}
	}
}
