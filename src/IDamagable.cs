using UnityEngine;
using GameEngine;

/// <summary>
/// Anything that takes damage: NPCs, the player and vehicles. source is the attacker's
/// transform, hitPosition and force are used by explosions. Returns true when the target is (or
/// already was) dead, so callers can stop treating it as a live target.
/// </summary>
public interface IDamagable
{
	bool Damage(float value, Transform source, DamageTypes type, Vector3 hitPosition, float force);
}
