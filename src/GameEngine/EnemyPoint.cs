using UnityEngine;

namespace GameEngine
{
	/// <summary>
	/// Marks a place of a tutorial enemy; the tutorial counts its points to know how many enemies
	/// must die.
	/// </summary>
	public class EnemyPoint : MonoBehaviour
	{
	}
}
