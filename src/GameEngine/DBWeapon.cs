namespace GameEngine
{
	/// <summary>
	/// One weapon entry of Database.weapons: its id, the label shown in the shop window and its
	/// clip size (0 for melee weapons).
	/// </summary>
	public class DBWeapon
	{
		public WeaponID id;
		public string label;
		public int collarSize;
	}
}
