using UnityEngine;

/// <summary>
/// Getting the player in and out of vehicles. The HUD's vehicle button (UI.inVehicle) shows while
/// a free vehicle is within reach, or while the player drives. Getting in puts the player in the
/// nearest free vehicle (parented to it, on-foot control frozen, body collider off), hands the
/// vehicle the player's stick and shows the in-vehicle HUD (PlayerBase.inVehicle). Getting out
/// (the button again), FallFromVehicle, or the player coming loose from the vehicle undo it
/// (PlayerBase.OutVehicle). While the player drives, the vehicle's fuel falls with the throttle
/// used and Game.vehicleFuel follows it; an empty tank asks for the fuel offer.
/// Switched off when the player dies.
/// </summary>
public class DriveVehicle : MonoBehaviour
{
	const float REACH = 4f;
	/// <summary>Fuel (0..100) used per second at full throttle.</summary>
	const float FUEL_PER_SECOND = 0.5f;

	PlayerBase player;
	VehicleBase vehicle;

	void Awake()
	{
		player = GetComponent<PlayerBase>();
	}

	void Update()
	{
		// Thrown off the vehicle (DieInBike) without getting out.
		if (vehicle != null && transform.parent != vehicle.transform)
		{
			FallFromVehicle();
		}

		if (vehicle != null)
		{
			UseFuel();
		}

		GameObject button = GameControl.manager.getInVehicle.gameObject;
		bool show = vehicle != null || NearestFreeVehicle() != null;
		if (button.activeSelf != show)
		{
			button.SetActive(show);
		}
	}

	/// <summary>The HUD button: gets in the nearest free vehicle, or out of the current one.</summary>
	public void UIEventGoToVehicle()
	{
		if (!enabled)
		{
			return;
		}

		if (vehicle != null)
		{
			Vector3 exit = vehicle.transform.position - vehicle.transform.right * 2f;
			FallFromVehicle();
			transform.position = exit;
		}
		else
		{
			GetIn(NearestFreeVehicle());
		}
	}

	/// <summary>Leaves the vehicle where the player is (thrown off, respawned). Does nothing when
	/// the player is in no vehicle.</summary>
	public void FallFromVehicle()
	{
		if ((object)vehicle == null)
		{
			return;
		}

		if (vehicle != null)
		{
			vehicle.PlayerDriver = null;
			vehicle.GetComponent<VehicleControlBase>().driver = null;
		}
		vehicle = null;
		player.currentVehicle = null;

		transform.SetParent(null);
		player.rb.isKinematic = false;
		player.bodyCollider.enabled = true;
		player.freezeController = false;

		player.OutVehicle();
	}

	VehicleBase NearestFreeVehicle()
	{
		VehicleBase nearest = null;
		float best = REACH;
		foreach (VehicleBase v in FindObjectsOfType<VehicleBase>())
		{
			float distance = Vector3.Distance(transform.position, v.transform.position);
			if (!v.dead && v.PlayerDriver == null && distance <= best)
			{
				best = distance;
				nearest = v;
			}
		}
		return nearest;
	}

	void GetIn(VehicleBase target)
	{
		if (target == null)
		{
			return;
		}

		player.rb.velocity = Vector3.zero;
		player.rb.isKinematic = true;
		player.bodyCollider.enabled = false;
		player.freezeController = true;

		transform.SetParent(target.transform);
		transform.position = target.transform.position;
		transform.rotation = target.transform.rotation;

		vehicle = target;
		player.currentVehicle = target;
		target.PlayerDriver = player;
		target.GetComponent<VehicleControlBase>().driver = player.controller;

		player.inVehicle();
	}

	void UseFuel()
	{
		if (vehicle.fuel > 0f)
		{
			float throttle = vehicle.GetComponent<VehicleControlBase>().throttle;
			vehicle.fuel = Mathf.Max(0f, vehicle.fuel - FUEL_PER_SECOND * Mathf.Abs(throttle) * Time.deltaTime);
			if (vehicle.fuel <= 0f)
			{
				Game.isNullFuel = true;
			}
		}
		Game.vehicleFuel = vehicle.fuel;
	}
}
