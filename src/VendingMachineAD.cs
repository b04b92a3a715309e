/*
 * A window for a money vending machine that grants reward coins either at once, when
 * IAP.adDisabled is set, or after a rewarded video plays to the end. When enabled it becomes the
 * engine's current window and shows the player's money, saving it as well. A granted reward adds
 * the coins and disables Engine.Status.currentVM, which the machine set before opening this
 * window, so the machine starts its cooldown and the window closes.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;

using DraveLio;

using GameEngine;

public class VendingMachineAD : MonoBehaviour, IGameWindow {

    [Header("Components")]
    public Text playerMoney;

    public int reward = 700;

    public void Hide () {
        gameObject.SetActive ( false );
    }

    private void OnEnable () {
        AppMetrica.Instance.ReportEvent("AD открыл окно "+reward);
        Engine.UI.currentWindow = this;
        UpdatePlayerMoney ();
    }

    private void UpdatePlayerMoney () {
        // The format pads the amount to seven digits, so 700 shows as $0000700.
        playerMoney.text = string.Format ( "${0:0000000}", Engine.Status.money );
        Engine.Status.SaveMoney ();
    }

    /// <summary>
    /// Обработчик события нажатия на кнопку "Взять награду".
    /// </summary>
    public void CallbackAD () {
       
        AppMetrica.Instance.ReportEvent("AD нажал кнопку получить "+reward);
        
        if (IAP.adDisabled)
        {
            // Код для получения награды игроку.
            AppMetrica.Instance.ReportEvent("AD получил "+reward);
            Engine.Status.ChangeMoney(reward);
            Engine.Status.currentVM.Disable(true);
        }
        else
        {
            ShowRewardedAd();
        }
    }

    /// <summary>
    /// The game is paused before the connection is checked, and nothing plays if no video is ready.
    /// HandleShowResult unpauses the game only for a Finished result.
    /// </summary>
    public void ShowRewardedAd() {
        Time.timeScale = 0;
        
        if (!ADManager.InternetAvailable(false)) {
            ADManager.ShowNOInternetConnectionON();
            return;
        }
        
        if (Advertisement.IsReady("rewardedVideo")) {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                // Коды для получения награды игроку.
                
                AppMetrica.Instance.ReportEvent("AD получил "+reward);
                Engine.Status.ChangeMoney(reward);
                Engine.Status.currentVM.Disable(true);
                Time.timeScale = 1;
                
                break;
            case ShowResult.Failed:
                
                break;
            case ShowResult.Skipped:
               
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Обработчик события нажатия на кнопку "Я не хочу получить награду".
    /// </summary>
    public void CallbackClose () {
        // Closes the window and undoes any pause that ShowRewardedAd left in place.
        Engine.UI.ToggleVMAD ( false );
        Time.timeScale = 1;
    }
}
