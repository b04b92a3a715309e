/*
 * Each time this object is enabled, waits time seconds, then returns it to the pool.
 */
using UnityEngine;
using DigitalRuby.Pooling;

public class DeSpawning : MonoBehaviour
{
	public float time = 1f;

	private void OnEnable()
	{
		base.StartCoroutine("Delay");
	}

	private System.Collections.IEnumerator Delay()
	{
		yield return new WaitForSeconds(time);
		SpawningPool.ReturnToCache(gameObject);
	}
}
