/*
 * The weapon shop window of a vending machine. A row of item buttons switches the weapon shown,
 * and the buy button charges the price, gives the weapon with its bullet count and puts
 * Engine.Status.currentVM on cooldown. Awake localizes the stat captions and initializes each
 * item's label from the weapon database, and OnEnable registers the window, hides the no-money
 * notice and reselects defaultItem. If the player lacks money the notice appears, and a rewarded
 * video watched to the end adds 500 and hides the notice again.
 */
using System;
using UnityEngine.Advertisements;
using GameEngine;
using UnityEngine;
using UnityEngine.UI;

using DraveLio;

public class VendingMachineWeapon : MonoBehaviour, IGameWindow {

    public int defaultItem;

    /// <summary>
    /// Index into items of the entry on display. It starts at 0 and SelectItem reads the entry at
    /// this index before changing it, so items must not be empty.
    /// </summary>
    private int currentItem;
    public VMWItem[] items;

    [Header("Components")]
    public GameObject groupNoMoney;
    public Text playerMoney;
    public Image weaponIcon;
    public Text labelDamage;
    public Text labelСollar;
    public Text labelBullets;
    public Text labelPrice;

    private string localizeDamage;
    private string localizeCollar;

    public void Hide () {
        gameObject.SetActive ( false );
    }

    /// <summary>
    /// Метод вызывается при создании экземпляра объекта.
    /// </summary>
    private void Awake () {
        localizeDamage = Localization.value ( "Damage" ).ToUpper ();
        localizeCollar = Localization.value ( "TextCollar" ).ToUpper ();
        LoadWeaponLabels ();
    }

    /// <summary>
    /// Метод вызывается при активации объекта.
    /// </summary>
    private void OnEnable () {
        Engine.UI.currentWindow = this;
        
        AppMetrica.Instance.ReportEvent("VEN_WP Открыл интерфейс торгового автомата");
        
        groupNoMoney.SetActive ( false );
        SelectItem ( defaultItem );
        UpdatePlayerMoney ();
    }

    private void UpdatePlayerMoney () {
        // Shows money padded to seven digits, so 1234 appears as $0001234, and then saves it.
        playerMoney.text = string.Format ( "${0:0000000}", Engine.Status.money );
        Engine.Status.SaveMoney ();
    }

    /// <summary>
    /// Обновление надписей о характеристиках оружия.
    /// </summary>
    private void LoadWeaponLabels () {
        for ( int i = 0; i < items.Length; i++ ) {
            var item = items[i];
            item.Initialize ( Database.weapons[(int)item.weapon].label );
        }
    }

    /// <summary>
    /// Обработчик события нажатия на кнопку, расположенной на верхней полоске.
    /// </summary>
    public void CallbackClickItem ( int index ) {
        // Clicking the entry already shown does nothing.
        if ( currentItem == index ) {
            return;
        }
        SelectItem ( index );
    }

    /// <summary>
    /// Обработчик события нажатия на кнопку "Купить".
    /// </summary>
    public void CallbackBuy () {
        var item = items[currentItem];
        
        AppMetrica.Instance.ReportEvent("VEN_WP Нажал кнопку купить оружие: "+item.weapon.ToString());
        
        // A player with exactly the price can buy: with a price of 300, money 300 passes, while
        // money 299 shows the notice and leaves the window open.
        if ( Engine.Status.money < item.price ) {
            AppMetrica.Instance.ReportEvent("VEN_WP Не хватило денег на оружие");
            groupNoMoney.SetActive ( true );
            return;
        }
        Engine.player.FreeWeapon ( item.weapon, item.bullets );
        Engine.Status.ChangeMoney ( -item.price );
        // Disable closes the window, restores normal time and starts the machine's cooldown.
        Engine.Status.currentVM.Disable(true);
    }

    /// <summary>
    /// Обработчик события нажатия на кнопку закрытия окна.
    /// </summary>
    public void CallbackClose () {
        Engine.UI.ToggleVMW ( false );
    }

    public void CallbackAD () {
        AppMetrica.Instance.ReportEvent("VEN_WP AD Согласился получить $500");
        ShowRewardedAd();
    }

    public void ShowRewardedAd()
    {
        // The game is paused first. Unlike the money window, a finished video here only adds money
        // and refreshes the label, and the shop stays open.
        Time.timeScale = 0;
        
        if (!ADManager.InternetAvailable(false)) {
            ADManager.ShowNOInternetConnectionON();
            return;
        }
        
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Engine.Status.ChangeMoney (500);
                UpdatePlayerMoney();
                groupNoMoney.SetActive ( false );
                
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
    /// Метод для переключения между пушками.
    /// </summary>
    public void SelectItem ( int value ) {
        // The target is turned on before the old entry is turned off, and the off step is skipped
        // when both are the same entry. Reselecting the current entry, as OnEnable does when
        // defaultItem equals currentItem, therefore leaves it on.
        var current = items[currentItem];
        var target = items[value];
        target.Toggle ( true );
        if ( currentItem != value ) {
            current.Toggle ( false );
        }
        weaponIcon.sprite = Utils.GetWeaponIcon ( target.weapon );
        // Damage comes from WeaponBalanceParser.list and collar size from Database.weapons, both
        // indexed by the integer value of the weapon enum.
        labelDamage.text = localizeDamage + "..." + WeaponBalanceParser.list[(int)target.weapon].damage;
        labelСollar.text = localizeCollar + "..." + Database.weapons[(int)target.weapon].collarSize;
        // A target with 60 bullets and a price of 250 shows x60 and 250$.
        labelBullets.text = "x" + target.bullets;
        labelPrice.text = target.price + "$";
        currentItem = value;
    }
}
