using GameEngine;
using TouchControlsKit;
using UnityEngine;

/// <summary>
/// The player's third-person camera. The HUD touchpad (Engine.UI.rotation) turns it: its
/// horizontal axis turns the yaw (camAngleX), its vertical axis the pitch, scaled by
/// mouseSensitivity (or mouseSensitivityAIM while aiming). The camera rig (the player's
/// cameraParent) follows the player's camera pivot, camPivot[0] normally, camPivot[1] while
/// aiming, mirrored to the left shoulder when aimIsRightSide is off; the camera takes the rig's
/// place and turn.
/// </summary>
public class CameraBehaviour : MonoBehaviour
{
	const string TOUCHPAD = "Touchpad";
	const float MIN_ANGLE_Y = -40f;
	const float MAX_ANGLE_Y = 60f;

	public float mouseSensitivity = 1f;
	public float mouseSensitivityAIM = 0.5f;

	/// <summary>Yaw in degrees (around the vertical axis).</summary>
	[HideInInspector] public float camAngleX;
	float camAngleY;

	public bool aimIsRightSide = true;

	PlayerBase player;

	void Awake()
	{
		player = GetComponent<PlayerBase>();
		camAngleX = transform.eulerAngles.y;
	}

	void LateUpdate()
	{
		if (Engine.UI.rotation.isActiveAndEnabled)
		{
			float sensitivity = player.aim ? mouseSensitivityAIM : mouseSensitivity;
			camAngleX += TCKInput.GetAxis(TOUCHPAD, EAxisType.Horizontal) * sensitivity;
			camAngleY -= TCKInput.GetAxis(TOUCHPAD, EAxisType.Vertical) * sensitivity;
		}
		camAngleX = Mathf.Repeat(camAngleX, 360f);
		camAngleY = Mathf.Clamp(camAngleY, MIN_ANGLE_Y, MAX_ANGLE_Y);

		Vector3 pivot = player.camPivot[player.aim ? 1 : 0].position;
		if (player.aim && !aimIsRightSide)
		{
			// Mirror the shoulder offset to the player's left side.
			Vector3 offset = pivot - transform.position;
			float side = Vector3.Dot(offset, transform.right);
			pivot -= transform.right * (2f * side);
		}

		Transform rig = player.cameraParent;
		rig.position = Vector3.Lerp(rig.position, pivot, 12f * Time.deltaTime);
		rig.rotation = Quaternion.Euler(camAngleY, camAngleX, 0f);
		player.cam.position = rig.position;
		player.cam.rotation = rig.rotation;
	}
}
