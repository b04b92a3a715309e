/*
 * Entry point for a rampage mission. Entering its trigger opens an armour offer, or a minigun
 * offer when dontNeedArmor is set. StartMission copies this point's enemy count, time and bots
 * into the shared ModeRampage and starts it behind a fade. Only the first mission shows an
 * indicator, and only before the tutorial is completed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionRampagePoint : MonoBehaviour {

    private ModeRampage modeRampage;

    public int enemyCount;
    public float time;

    public int id;

    public List<NPCBase> bots;

    public bool dontNeedArmor;

    public bool isFirstMission;

    public bl_IndicatorInfo indicator;
    public Sprite indicatorSprite;

    private Color colorDefault = Color.white;
    private Vector2 newSize = new Vector2(50, 60);

    private void Start()
    {
        if (isFirstMission && !Preferences.GetBool("tutorial_completed"))
        {
            indicator = bl_IndicatorUtils.SetIndicator(gameObject, true, indicatorSprite, colorDefault);
            indicator.Color = colorDefault;
            indicator.Size = newSize;
            indicator.ShowDistance = true;
            indicator.isInActiveAlphaDistance = true;
            indicator.hide = false;
        }
        modeRampage = FindObjectOfType<ModeRampage>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (isFirstMission)
            {
                if (!Preferences.GetBool("tutorial_completed"))
                {
                    // Runs under the same conditions in which Start created the indicator.
                    bl_IndicatorManager.Hide(ref indicator);
                    AppMetrica.Instance.ReportEvent("[Первая сессия]Зашел в миссию 1");
                    Debug.Log("[Первая сессия]Зашел в миссию 1");
                }
            }
            // The offer opens on every entry, whether or not this is the first mission.
            if (dontNeedArmor)
            {
                modeRampage.OpenMinigunOffer();
            }
            else
            {
                GameEngine.Engine.UI.OpenArmorOffer(this);
            }
        }
    }

    public void StartMission()
    {

        // The settings are applied inside the fade callback, and the point is hidden so it cannot
        // be entered again.
        GameEngine.Engine.UI.FadeTransition(2f, delegate
        {
            gameObject.SetActive(false);

            modeRampage.enemyCount = enemyCount;
            modeRampage.time = time;

            // Assigns the same list by reference; ModeRampage sees later changes to it.
            modeRampage.bots = bots;
            modeRampage.StartMission();
        });

    }
}
