using UnityEngine;

/// <summary>
/// Driving shared by cars (VehicleControl) and bikes (BikeControl). While a driver sits in the
/// vehicle, its stick drives it: yAxis moves it forward or back, xAxis steers; an empty tank
/// gives no throttle. speed is the vehicle's speed in km/h, which crashes are measured by.
/// </summary>
public abstract class VehicleControlBase : MonoBehaviour
{
	const float MAX_SPEED = 20f;     // m/s at full stick
	const float STEER_SPEED = 60f;   // degrees per second at full stick

	/// <summary>Current speed in km/h.</summary>
	[HideInInspector] public float speed;
	/// <summary>The throttle in use this frame, -1..1.</summary>
	[HideInInspector] public float throttle;
	/// <summary>The stick of whoever drives; null when nobody does.</summary>
	[HideInInspector] public Controller driver;

	Rigidbody rb;
	VehicleBase vehicle;

	void Awake()
	{
		rb = GetComponent<Rigidbody>();
		vehicle = GetComponent<VehicleBase>();
	}

	void Update()
	{
		throttle = 0f;
		if (driver != null)
		{
			throttle = vehicle.fuel > 0f ? driver.yAxis : 0f;
			transform.Rotate(0f, driver.xAxis * STEER_SPEED * Time.deltaTime, 0f);
			Vector3 velocity = transform.forward * (throttle * MAX_SPEED);
			velocity.y = rb.velocity.y;
			rb.velocity = velocity;
		}
		speed = rb.velocity.magnitude * 3.6f;
	}

	/// <summary>The vehicle's own blast: nobody drives the wreck.</summary>
	public void Exploded(Vector3 position, float radius)
	{
		driver = null;
	}
}
