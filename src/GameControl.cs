using GameEngine;

/// <summary>
/// Access to the game's controls; joined to the HUD that GameEngine.Engine holds.
/// </summary>
public class GameControl
{
	public static readonly GameControl manager = new GameControl();

	/// <summary>
	/// The "get in vehicle" button of the HUD (UI.inVehicle).
	/// </summary>
	public GarviNix.ClickHandler getInVehicle
	{
		get { return Engine.UI.inVehicle; }
	}
}
