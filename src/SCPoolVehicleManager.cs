/// <summary>
/// Vehicle pool classes; each vehicle states its class (VehicleBase.vehicleClass).
/// </summary>
public static class SCPoolVehicleManager
{
	public enum Class
	{
		Civilian,
		Police
	}
}
