using UnityEngine;

public class ItemMedkit : MonoBehaviour
{
    public ItemsSpawner spawner;

    /// <summary>
    /// Health restored, as a percentage of the maximum.
    /// </summary>
    public float restoreHPProcent = 25f;
}
