/// <summary>A bike's parts (see VehicleComponents).</summary>
public class BikeComponents : VehicleComponents
{
}
