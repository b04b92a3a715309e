using UnityEngine;

/// <summary>
/// Hand IK of a character holding a weapon: while active, the hands are meant to hold the weapon's
/// grip points (the left one only for a two-handed weapon). The player sets them on each weapon
/// it draws; the AI turns the IK on and off for its own weapon.
/// </summary>
public class SCIK : MonoBehaviour
{
	public bool active;

	[HideInInspector] public Transform leftHandTarget;
	[HideInInspector] public Transform rightHandTarget;
	[HideInInspector] public bool useLeftHand;

	/// <summary>Takes the weapon's grip points; enable turns the IK on at once.</summary>
	public void SetHands(Transform left, Transform right, bool usingLeftHand, bool enable)
	{
		leftHandTarget = left;
		rightHandTarget = right;
		useLeftHand = usingLeftHand;
		active = enable;
	}
}
