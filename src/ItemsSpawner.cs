using UnityEngine;

/// <summary>
/// A pickup place (medkit, money, armor, ammo or weapon): spawns one of its prefabs when the game
/// starts (through DynamicSpawner), and another respawnTime seconds after the player took it.
/// </summary>
public class ItemsSpawner : DynamicSpawnItem
{
	public GameObject[] prefabs;
	public float respawnTime = 30f;

	public override void Spawn()
	{
		GameObject item = Instantiate(prefabs.Random(), transform.position, transform.rotation);
		// The pickup calls ReSpawn on its spawner when it is taken.
		ItemMedkit medkit = item.GetComponent<ItemMedkit>();
		if (medkit) medkit.spawner = this;
		ItemMoney money = item.GetComponent<ItemMoney>();
		if (money) money.spawner = this;
		ItemArmor armor = item.GetComponent<ItemArmor>();
		if (armor) armor.spawner = this;
		ItemAmmo ammo = item.GetComponent<ItemAmmo>();
		if (ammo) ammo.spawner = this;
		WeaponBase weapon = item.GetComponent<WeaponBase>();
		if (weapon) weapon.spawner = this;
	}

	public void ReSpawn()
	{
		Invoke("Spawn", respawnTime);
	}
}
