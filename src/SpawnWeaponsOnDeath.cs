/*
 * When an NPC dies outside a mission, rolls once and spawns loot near a given transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnWeaponsOnDeath : MonoBehaviour 
{
    [System.Serializable]
	public struct SpawnObject
	{
		public GameObject prefab;
		public int chance;
	}
	public List<SpawnObject> obj; 

	public void SpawnLoot (Transform tr)
	{
        if(!GetComponent<NPCBase>().isMissionDeath)
        {
            // The integer Range excludes its maximum, so the roll is 1 to 99. An entry spawns when
            // the running total of chances reaches the roll. With chances 30 and 50, a roll of 40
            // spawns only the second entry, and a roll of 20 spawns both.
            int random = Random.Range(1, 100);
            int chance = 0;
            Vector3 pos = tr.position;
            for (int i = 0; i < obj.Count; i++)
            {
                chance += obj[i].chance;
                if (random <= chance)
                {
                    Vector3 position = RandomCircle(pos, 2);
                    Instantiate(obj[i].prefab, position, obj[i].prefab.transform.rotation);
                }
            }
        }
    }

    private Vector3 RandomCircle (Vector3 center, float radius)
    {
        float ang = Random.value * 360;
        Vector3 pos;
        // Gives a point on a circle in the horizontal plane, one unit above the center.
        pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
        pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
        pos.y = center.y + 1;
        return pos;
    }
}
