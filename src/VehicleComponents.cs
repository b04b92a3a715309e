using UnityEngine;

/// <summary>
/// The parts of a vehicle a driver uses and sees: the seat the driver sits on, the point the
/// driver gets out at, and the wheel models, which turn with the vehicle's speed. The vehicle
/// switches this off when it blows up (CarComponents, BikeComponents).
/// </summary>
public abstract class VehicleComponents : MonoBehaviour
{
	public Transform seat;
	public Transform exitPoint;
	public Transform[] wheels = new Transform[0];
	public float wheelRadius = 0.35f;

	VehicleControlBase control;
	Rigidbody body;

	void Awake()
	{
		control = GetComponent<VehicleControlBase>();
		body = GetComponent<Rigidbody>();
	}

	void Update()
	{
		// Rolling without slipping: degrees turned = distance / circumference * 360.
		float metresPerSecond = control.speed / 3.6f;
		float degrees = metresPerSecond / (2f * Mathf.PI * wheelRadius) * 360f * Time.deltaTime;
		if (Vector3.Dot(body.velocity, transform.forward) < 0f)
		{
			degrees = -degrees;
		}
		for (int i = 0; i < wheels.Length; i++)
		{
			wheels[i].Rotate(degrees, 0f, 0f);
		}
	}
}
