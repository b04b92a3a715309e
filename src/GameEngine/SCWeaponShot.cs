/*
 * A MonoBehaviour whose Start and Update hooks are both empty.
 */
using UnityEngine;

namespace GameEngine
{
	public class SCWeaponShot : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		}
	}
}
