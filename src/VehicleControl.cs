/// <summary>
/// Driving of a car (see VehicleControlBase): VehicleBase reads its speed for crashes, calls
/// Exploded when the car blows up and switches it off with the wreck.
/// </summary>
public class VehicleControl : VehicleControlBase
{
}
