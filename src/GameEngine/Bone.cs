using System;
using UnityEngine;

namespace GameEngine
{
	/// <summary>
	/// One ragdoll bone of a character: its collider, its rigidbody and its transform.
	/// </summary>
	[Serializable]
	public class Bone
	{
		public Collider collider;
		public Rigidbody rigibody;
		public Transform transform;
	}
}
