using System;

namespace Types
{
	/// <summary>
	/// What a reward grants.
	/// </summary>
	public enum RewardType
	{
		Money,
		Ammo,
		Medkit,
		Grenade
	}

	/// <summary>
	/// One bonus of a wave or a rampage mission: its type, its count, and for Ammo the weapon
	/// (a GameEngine.WeaponID) in data.
	/// </summary>
	[Serializable]
	public class Reward
	{
		public RewardType type;
		public object data;
		public int count;
	}
}
