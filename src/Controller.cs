using TouchControlsKit;
using UnityEngine;

/// <summary>
/// The player's stick input: the on-screen joystick's axes, read each frame before the player's
/// scripts use them (xAxis right/left, yAxis forward/back, each -1..1), and how aiming works.
/// </summary>
[DefaultExecutionOrder(-100)]
public class Controller : MonoBehaviour
{
	const string JOYSTICK = "Joystick";

	/// <summary>OnShotButton: the player aims while the Shot button is held. WhileShooting: the
	/// player aims only while a weapon is shooting or reloading.</summary>
	public enum AimMode
	{
		OnShotButton = 0,
		WhileShooting = 1
	}

	public AimMode aimMode = AimMode.OnShotButton;

	[HideInInspector] public float xAxis;
	[HideInInspector] public float yAxis;

	void Update()
	{
		xAxis = TCKInput.GetAxis(JOYSTICK, EAxisType.Horizontal);
		yAxis = TCKInput.GetAxis(JOYSTICK, EAxisType.Vertical);
	}
}
