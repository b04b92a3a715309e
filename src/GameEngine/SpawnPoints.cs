using UnityEngine;

namespace GameEngine
{
	/// <summary>
	/// A set of spawn points (for example where the player appears).
	/// </summary>
	public class SpawnPoints : MonoBehaviour
	{
		public Transform[] points;

		/// <summary>
		/// One of the points, picked at random; the list must not be empty.
		/// </summary>
		public Transform GetRandomPoint()
		{
			return points[Random.Range(0, points.Length)];
		}
	}
}
