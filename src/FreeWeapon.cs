/*
 * Runs a rewarded-ad offer for one weapon. Start pauses the game and shows the weapon's icon. The
 * purchase button plays a rewarded video, and a finished or skipped result gives the weapon with a
 * count of 150, starts the mission on the scene's MissionRampagePoint, resumes time and destroys
 * the offer. Closing a minigun offer that was not taken may first show an interstitial; otherwise
 * it starts the mission and resumes at once.
 */
using GameEngine;
using UnityEngine;
using UnityEngine.UI;


#pragma warning disable CS0618
using DraveLio;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
#pragma warning restore CS0618


public class FreeWeapon : Offer
{
    public GameObject btnPurchase;

    [SerializeField]
    Image icon;

    public WeaponID id;

    /// <summary>
    /// Set only when a minigun reward is handled; Close reads it to decide whether to show the
    /// interstitial.
    /// </summary>
    bool isHave = false;

    MissionRampagePoint mrp;

    void Start()
    {
        AppMetrica.Instance.ReportEvent("AD сделан оффер: " + id);
        mrp = FindObjectOfType<MissionRampagePoint>();
        // The game is paused while the offer is shown. An accepted ad or closing the offer
        // resumes it.
        Time.timeScale = 0;
        icon.sprite = Utils.GetWeaponIcon(id);


    }

    public override void Purchase(int index = 0)
    {
        Debug.Log("Purchase");
        AppMetrica.Instance.ReportEvent("AD нажал кнопку оффер: " + id);

        canClose = false;
        ShowRewardedAd();
        canClose = true;
    }

    public void ShowRewardedAd()
    {
        Time.timeScale = 0;

        // With no connection a no-connection notice is shown. If the video is not ready the call
        // does nothing, and the offer stays open with time still stopped.
        if (ADManager.InternetAvailable(false))
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
            }
        }
        else
        {
            ADManager.ShowNOInternetConnectionON();
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Skipped counts the same as finished; any other result leaves the offer open.
        if (result == ShowResult.Finished || result == ShowResult.Skipped)
        {

            if (id == WeaponID.Minigun)
            {
                AppMetrica.Instance.ReportEvent("Принял оффер на пулемет");
                Debug.Log("Принял оффер на пулемет");
                isHave = true;
            }
            Engine.player.FreeWeapon(id, 150);
            btnPurchase.SetActive(false);
            // The mission starts only after the weapon is given, so the player enters it already
            // armed.
            mrp.StartMission();
            Time.timeScale = 1;
            Destroy(gameObject);
        }
    }

    public override void Close(bool completed)
    {
        AppMetrica.Instance.ReportEvent("Отказался от оффера на пулемет");
        Debug.Log("Отказался от оффера на пулемет");
        // The interstitial's result also goes through HandleShowResult, so a finished or skipped
        // interstitial ends the offer by that path instead of the else branch.
        if (Advertisement.IsReady("interstitial") && !isHave && id == WeaponID.Minigun)
        {
            var options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("interstitial", options);
        }
        else
        {
            isHave = false;
            mrp.StartMission();
            Time.timeScale = 1;
            Destroy(gameObject);
        }
    }


}
