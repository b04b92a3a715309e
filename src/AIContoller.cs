using System.Collections.Generic;
using UnityEngine;
using GameEngine;

/// <summary>
/// Scene-wide counts of the city's people: how many humans (civilians) are alive and which were
/// placed. One per scene (manager), set in Awake.
/// </summary>
public class AIContoller : MonoBehaviour
{
	/// <summary>
	/// Gives the player's camera to the AI (its far clip plane bounds the ranged NPCs' reach).
	/// </summary>
	public class PlayerCamera
	{
		public Camera camera
		{
			get { return Engine.camera; }
		}
	}

	public static AIContoller manager;

	[HideInInspector]
	public int currentHumans;

	[HideInInspector]
	public List<GameObject> humanList = new List<GameObject>();

	public readonly PlayerCamera playerCamera = new PlayerCamera();

	private void Awake()
	{
		manager = this;
	}
}
