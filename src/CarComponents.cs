/// <summary>A car's parts (see VehicleComponents).</summary>
public class CarComponents : VehicleComponents
{
}
