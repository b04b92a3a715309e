/// <summary>
/// Driving of a bike (see VehicleControlBase): VehicleBase reads its speed for crashes and calls
/// Exploded when the bike blows up.
/// </summary>
public class BikeControl : VehicleControlBase
{
}
