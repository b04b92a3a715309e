/*
 * Spawns one vehicle from prefabs at this position, only once.
 */
using UnityEngine;

public class SpawnVehicle : DynamicSpawnItem
{
	public GameObject[] prefabs;
	public bool isActive;

	public override void Spawn() 
	{
		// isActive makes repeated Spawn calls do nothing.
		if(isActive) return;
		isActive = true;
		GameObject vehicle = Instantiate(prefabs.Random(), transform.position, transform.rotation);
	}
}
