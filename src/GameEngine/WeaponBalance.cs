using System;

namespace GameEngine
{
	/// <summary>
	/// Balance values of one weapon, read from the config XML by WeaponBalanceParser.
	/// </summary>
	[Serializable]
	public class WeaponBalance
	{
		public float damage;
		public float recoil;
	}
}
