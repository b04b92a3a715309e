using UnityEngine;
using GameEngine;

/// <summary>
/// Short links to the player and camera. They read what GameEngine.Engine set in its Awake, so
/// they are valid once the Engine has woken up.
/// </summary>
public static class Links
{
	private static SCEventsManager events;

	public static Transform playerTransform
	{
		get { return Engine.playerTransfrom; }
	}

	public static Camera playerCamera
	{
		get { return Engine.camera; }
	}

	public static CameraBehaviour playerCameraScript
	{
		get { return Engine.cameraScript; }
	}

	/// <summary>
	/// The scene's events manager, looked up again after a scene change.
	/// </summary>
	public static SCEventsManager eventsManager
	{
		get
		{
			if (!events)
			{
				events = Object.FindObjectOfType<SCEventsManager>();
			}
			return events;
		}
	}
}
