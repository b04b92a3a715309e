namespace GameEngine
{
	/// <summary>
	/// Weapon identifiers. The order is the order of Database.weapons, and the values run from
	/// zero without gaps, because both Database.weapons and WeaponBalanceParser.list are indexed
	/// by (int)WeaponID.
	/// </summary>
	public enum WeaponID
	{
		Pistol,
		AK47,
		M16,
		Shotgun,
		Minigun,
		Armature,
		Grenade,
		RoadSign,
		Crutch,
		Shovel,
		Baseball,
		MP5
	}

	/// <summary>
	/// Character types (CharacterData.type). Each type keys one enemy pool in GameModes.enemies
	/// and one balance entry of a wave in the config XML.
	/// </summary>
	public enum EnemyID
	{
		Zombie,
		Gangster,
		Police,
		Civilian
	}

	/// <summary>
	/// How damage was dealt: by a weapon or an attack, by a blast (ragdoll and knock-back), or
	/// directly (for example a vehicle's own crash damage).
	/// </summary>
	public enum DamageTypes
	{
		Weapon,
		Explosion,
		Direct
	}

	/// <summary>
	/// The NPC action states that NPCBase.ChangeAction switches between.
	/// </summary>
	public enum EnemyActions
	{
		None,
		Idle,
		IdleRanged,
		Move,
		Run,
		Attack,
		Roar,
		Hit,
		Ragdoll,
		GetUp,
		Death
	}

	/// <summary>
	/// Global triggers sent through Events.OnTrigger.
	/// </summary>
	public enum Triggers
	{
		StartGame,
		StartTutorial
	}

	/// <summary>
	/// Offers that UI.ToggleOffer shows; FreeWeapon and MinigunAmmo load their prefab from
	/// "UI/" plus the name.
	/// </summary>
	public enum Offers
	{
		FreeWeapon,
		MinigunAmmo,
		LowAmmo,
		LowHP
	}

	/// <summary>
	/// Bonuses granted through PlayerBase.AddBonus.
	/// </summary>
	public enum Bonuses
	{
		ClipCurrentWeapon
	}

	/// <summary>
	/// What a vending machine sells: health, a weapon window, or money for an ad.
	/// </summary>
	public enum VendingMachineTypes
	{
		Health,
		Weapon,
		Money
	}
}
