using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools effects by name. Spawn reuses an inactive copy of the named effect (effects switch
/// themselves off when done, for example with DeSpawning) or creates one from the prefab
/// Resources/Effects/&lt;name&gt;.
/// </summary>
public static class SCPoolEffects
{
	private const string PATH = "Effects/";

	private static Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

	public static GameObject Spawn(string name, Vector3 position)
	{
		return Spawn(name, position, Quaternion.identity);
	}

	public static GameObject Spawn(string name, Vector3 position, Quaternion rotation)
	{
		List<GameObject> list;
		if (!pool.TryGetValue(name, out list))
		{
			list = new List<GameObject>();
			pool.Add(name, list);
		}

		// Copies destroyed with their scene are dropped from the pool.
		list.RemoveAll(item => !item);

		GameObject effect = list.Find(item => !item.activeSelf);
		if (effect == null)
		{
			effect = Object.Instantiate(Resources.Load<GameObject>(PATH + name), position, rotation);
			list.Add(effect);
		}
		else
		{
			effect.transform.position = position;
			effect.transform.rotation = rotation;
			effect.SetActive(true);
		}
		return effect;
	}
}
