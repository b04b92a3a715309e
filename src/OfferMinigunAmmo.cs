/*
 * Pauses the game while a minigun ammo offer is shown and resumes it on close. Purchase blocks
 * closing until the store reports back. A completed purchase grants the minigun with 3000 ammo,
 * clears the current weapon's iDontNeedAmmo flag and hides the purchase button.
 */
using System;
using GameEngine;
using DraveLio;
using UnityEngine;
using UnityEngine.UI;

public class OfferMinigunAmmo : Offer
{
	private void Start()
	{
		Time.timeScale = 0f;
		this.labelPrice.text = IAP.GetPriceString("minigun_ammo");
	}

	public override void Close(bool completed)
	{
		if (!this.canClose)
		{
			return;
		}
		Time.timeScale = 1f;
		UnityEngine.Object.Destroy(base.gameObject);
		if (GameEngine.Engine.UI.currentWeapon != null)
		{
			GameEngine.Engine.UI.currentWeapon.iDontNeedAmmo = true;
		}
	}

	public override void Purchase(int index = 0)
	{
		this.canClose = false;
		// A false return re-enables closing here; otherwise the callback does so whether or not
		// the purchase completed.
		if (!IAP.Purchase("minigun_ammo", delegate(bool completed)
		{
			if (completed)
			{
				GameEngine.Engine.player.FreeWeapon(WeaponID.Minigun, 3000);
				if (GameEngine.Engine.UI.currentWeapon != null)
				{
					GameEngine.Engine.UI.currentWeapon.iDontNeedAmmo = false;
				}
				DraveLio.ADManager.TrackInAppPurchase(1f);
				this.btnPurchase.SetActive(false);
			}
			this.canClose = true;
		}))
		{
			this.canClose = true;
		}
	}

	public Text labelPrice;

	public GameObject btnPurchase;
}
