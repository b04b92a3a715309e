using UnityEngine;

/// <summary>A car's parts; VehicleBase switches them off when the car blows up.</summary>
public class CarComponents : MonoBehaviour
{
}
