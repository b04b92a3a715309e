using UnityEngine;

/// <summary>
/// The player's IK control component. PlayerBase only keeps a reference to it (ikControll); the
/// hand IK itself is SCIK, so this component has no behaviour of its own.
/// </summary>
public class IKControl : MonoBehaviour
{
}
