using GameEngine;
using UnityEngine;

/// <summary>
/// Getting the player in and out of vehicles. The HUD's vehicle button (UI.inVehicle) shows while
/// a free vehicle is within reach, or while the player drives. Getting in puts the player on the
/// seat of the nearest free vehicle (parented to it, on-foot control frozen, body collider off),
/// hands the vehicle the player's stick and shows the in-vehicle HUD (PlayerBase.inVehicle).
/// Getting out (the button again), FallFromVehicle, or the player coming loose from the vehicle
/// undo it (PlayerBase.OutVehicle). While the player drives, the vehicle's fuel falls with the
/// throttle used and Game.vehicleFuel follows it; an empty tank asks for the fuel offer.
/// Switched off when the player dies.
/// </summary>
public class DriveVehicle : MonoBehaviour
{
	public float reach = 4f;
	/// <summary>Fuel (0..100) used per second at full throttle.</summary>
	public float fuelPerSecond = 0.5f;

	PlayerBase player;
	VehicleBase vehicle;
	bool buttonShown = true;

	void Awake()
	{
		player = GetComponent<PlayerBase>();
	}

	void Update()
	{
		// Thrown off (or the vehicle gone) without getting out.
		if ((object)vehicle != null && (vehicle == null || transform.parent != vehicle.transform))
		{
			FallFromVehicle();
		}

		if (vehicle != null)
		{
			UseFuel();
		}

		ShowButton(vehicle != null || NearestFreeVehicle() != null);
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
			GetOut();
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
		Leave();
	}

	VehicleBase NearestFreeVehicle()
	{
		VehicleBase nearest = null;
		float best = reach;
		foreach (VehicleBase v in FindObjectsOfType<VehicleBase>())
		{
			if (v.dead || !v.enabled || v.PlayerDriver != null || v.NPCDriver != null)
			{
				continue;
			}
			float distance = Vector3.Distance(transform.position, v.transform.position);
			if (distance <= best)
			{
				best = distance;
				nearest = v;
			}
		}
		return nearest;
	}

	void GetIn(VehicleBase target)
	{
		if (target == null || player.dead || player.isRagdoll)
		{
			return;
		}

		player.navAgentActive = false;
		player.nav.enabled = false;
		player.rb.velocity = Vector3.zero;
		player.rb.isKinematic = true;
		player.bodyCollider.enabled = false;
		player.freezeController = true;

		VehicleComponents parts = target.GetComponent<VehicleComponents>();
		Transform seat = parts != null && parts.seat != null ? parts.seat : target.transform;
		transform.SetParent(target.transform);
		transform.position = seat.position;
		transform.rotation = seat.rotation;

		vehicle = target;
		player.currentVehicle = target;
		target.PlayerDriver = player;
		target.GetComponent<VehicleControlBase>().driver = player.controller;

		player.inVehicle();

		Game.vehicleFuel = target.fuel;
		if (target.fuel <= 0f)
		{
			Game.isNullFuel = true;
		}
	}

	void GetOut()
	{
		VehicleComponents parts = vehicle.GetComponent<VehicleComponents>();
		Vector3 exit = parts != null && parts.exitPoint != null
			? parts.exitPoint.position
			: vehicle.transform.position - vehicle.transform.right * 2f;
		Leave();
		transform.position = exit;
	}

	void Leave()
	{
		if ((object)vehicle == null)
		{
			return;
		}

		if (vehicle != null)
		{
			vehicle.PlayerDriver = null;
			VehicleControlBase control = vehicle.GetComponent<VehicleControlBase>();
			if (control != null)
			{
				control.driver = null;
			}
		}
		vehicle = null;
		player.currentVehicle = null;

		transform.SetParent(null);
		transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);

		// A ragdoll keeps its own setup; RagdoolDisable gives the body back later.
		if (!player.isRagdoll)
		{
			player.rb.isKinematic = false;
			player.bodyCollider.enabled = true;
			player.freezeController = false;
		}

		player.OutVehicle();
	}

	void UseFuel()
	{
		if (vehicle.fuel > 0f)
		{
			VehicleControlBase control = vehicle.GetComponent<VehicleControlBase>();
			vehicle.fuel = Mathf.Max(0f, vehicle.fuel - fuelPerSecond * Mathf.Abs(control.throttle) * Time.deltaTime);
			if (vehicle.fuel <= 0f)
			{
				Game.isNullFuel = true;
			}
		}
		Game.vehicleFuel = vehicle.fuel;
	}

	void ShowButton(bool value)
	{
		if (buttonShown != value)
		{
			buttonShown = value;
			GameControl.manager.getInVehicle.gameObject.SetActive(value);
		}
	}
}
