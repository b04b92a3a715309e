namespace Types
{
	/// <summary>
	/// Kind of a weapon. Melee weapons and grenades take no ammo refills.
	/// </summary>
	public enum WeaponType
	{
		Pistol,
		Rifle,
		Shotgun,
		Minigun,
		Melee,
		Grenade
	}
}
