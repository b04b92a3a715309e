/*
 * Marks a shop location with an on-screen indicator. When the player enters its trigger, it hides
 * the indicator, reports analytics, starts dialog 3 through the spawner and deactivates itself.
 */
using UnityEngine;


public class GunShopPoint : MonoBehaviour {

    public bl_IndicatorInfo indicator;
    public Sprite indicatorSprite;
    private SpawnEnemyByPoints spawnEnemyByPoints;

    private Color colorDefault = Color.white;
    private Vector2 newSize = new Vector2(50, 60);

    private void OnEnable()
    {
        // A new indicator is created on each enable.
        indicator = bl_IndicatorUtils.SetIndicator(gameObject, true, indicatorSprite, colorDefault);
        indicator.Color = colorDefault;
        indicator.Size = newSize;
        indicator.ShowDistance = true;
        indicator.isInActiveAlphaDistance = true;
        indicator.hide = false;

        spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player"))
        {
            AppMetrica.Instance.ReportEvent("[Первая сессия]Дошел до магазина");
            Debug.Log("[Первая сессия]Дошел до магазина");
            bl_IndicatorManager.Hide(ref indicator);
            spawnEnemyByPoints.StartDialog(3);
            // Deactivating the point stops it from triggering again.
            gameObject.SetActive(false);
        }
    }
}
