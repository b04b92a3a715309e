using UnityEngine;

/// <summary>
/// Arcade driving shared by cars (VehicleControl) and bikes (BikeControl). While a driver sits in
/// the vehicle, its stick drives it: yAxis is the throttle (backwards at half speed), xAxis
/// steers while moving; an empty tank gives no throttle. Without throttle the vehicle slows to a
/// stop. speed is the vehicle's speed in km/h, which crashes are measured by.
/// </summary>
public abstract class VehicleControlBase : MonoBehaviour
{
	public float maxSpeed = 25f;          // m/s forward
	public float acceleration = 8f;       // m/s per second
	public float braking = 12f;           // m/s per second without throttle
	public float steerSpeed = 70f;        // degrees per second at full stick
	public float explosionForce = 8f;     // velocity change given by the vehicle's own blast

	/// <summary>Current speed in km/h.</summary>
	[HideInInspector] public float speed;
	/// <summary>The throttle in use this frame, -1..1.</summary>
	[HideInInspector] public float throttle;
	/// <summary>The stick of whoever drives; null when nobody does.</summary>
	[HideInInspector] public Controller driver;

	protected Rigidbody rb;
	protected VehicleBase vehicle;
	float forwardSpeed;

	protected virtual void Awake()
	{
		rb = GetComponent<Rigidbody>();
		vehicle = GetComponent<VehicleBase>();
	}

	void Update()
	{
		float steer = 0f;
		throttle = 0f;
		if (driver != null)
		{
			throttle = Mathf.Clamp(driver.yAxis, -1f, 1f);
			steer = Mathf.Clamp(driver.xAxis, -1f, 1f);
			if (vehicle.fuel <= 0f)
			{
				throttle = 0f;
			}
		}

		if (driver != null || forwardSpeed != 0f)
		{
			float target = throttle >= 0f ? throttle * maxSpeed : throttle * maxSpeed * 0.5f;
			float rate = throttle != 0f ? acceleration : braking;
			forwardSpeed = Mathf.MoveTowards(forwardSpeed, target, rate * Time.deltaTime);

			if (Mathf.Abs(forwardSpeed) > 0.5f)
			{
				transform.Rotate(0f, steer * steerSpeed * Mathf.Sign(forwardSpeed) * Time.deltaTime, 0f);
			}

			Vector3 velocity = transform.forward * forwardSpeed;
			velocity.y = rb.velocity.y;
			rb.velocity = velocity;
		}

		speed = rb.velocity.magnitude * 3.6f;
	}

	/// <summary>The vehicle's own blast at position: nobody drives any more and the wreck is thrown
	/// away from the blast.</summary>
	public void Exploded(Vector3 position, float radius)
	{
		driver = null;
		throttle = 0f;
		forwardSpeed = 0f;
		rb.AddExplosionForce(explosionForce, position, radius, 2f, ForceMode.VelocityChange);
	}
}
