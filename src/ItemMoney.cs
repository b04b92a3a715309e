using UnityEngine;

public class ItemMoney : MonoBehaviour
{
    public ItemsSpawner spawner;

    /// <summary>
    /// Money the pickup gives.
    /// </summary>
    public int amount = 100;
}
