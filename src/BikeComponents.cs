using UnityEngine;

/// <summary>A bike's parts; VehicleBase switches them off when the bike blows up.</summary>
public class BikeComponents : MonoBehaviour
{
}
