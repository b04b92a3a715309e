/*
 * Base for anything DynamicSpawner can spawn through Spawn.
 */
using UnityEngine;

public abstract class DynamicSpawnItem : MonoBehaviour
{
	public abstract void Spawn();
}
