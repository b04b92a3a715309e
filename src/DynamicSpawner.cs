/*
 * When the game starts, spawns every DynamicSpawnItem under this object one at a time, 0.7 seconds
 * apart.
 */
using System.Collections;
using UnityEngine;
using GameEngine;

public class DynamicSpawner : MonoBehaviour 
{
	public DynamicSpawnItem[] items;
	
	private IEnumerator Activate()
	{
		YieldInstruction delay = new WaitForSeconds(0.7f);
		yield return delay;
		// Children are looked up only at start, so items added later in the editor are replaced.
		items = GetComponentsInChildren <DynamicSpawnItem>();
		for(int i = 0; i < items.Length; i++)
		{
			items[i].Spawn();
			yield return delay;
		}
	}

	private void Start()
	{
		Engine.Events.Trigger += OnTrigger;
	}

	private void OnTrigger(Triggers value)
	{
		if(value == Triggers.StartGame)
		{
			StartCoroutine(Activate());
		}
	}
}
