using GameEngine;
using UnityEngine;

/// <summary>
/// Driving of a bike (see VehicleControlBase). A bike crashing into something other than the
/// ground at fallSpeed km/h or more throws its rider off (PlayerBase.Events.FallFromBike).
/// </summary>
public class BikeControl : VehicleControlBase
{
	public float fallSpeed = 40f;

	void OnCollisionEnter(Collision collision)
	{
		if (speed < fallSpeed || collision.gameObject.layer == Engine.LAYER_GROUND)
		{
			return;
		}
		PlayerBase rider = vehicle.PlayerDriver;
		if (rider == null || vehicle.dead)
		{
			return;
		}
		rider.GetComponent<DriveVehicle>().FallFromVehicle();
		rider.StartCoroutine(rider.Event(PlayerBase.Events.FallFromBike));
	}
}
