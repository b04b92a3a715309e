// Stand-in for the in-app store (IAP): there is no store, so prices are unknown and a purchase
// answers unpaid (its callback gets false). Only a test's own call may set purchasesPaid to make
// purchases complete; nothing in the game or the host sets it.
using System;

public static class IAP
{
    /// <summary>True when ads were removed by a purchase; never bought here.</summary>
    public static bool adDisabled;

    /// <summary>Test setting: when true a purchase completes (callback gets true).</summary>
    public static bool purchasesPaid;

    public static string GetPriceString(string productId)
    {
        return "N/A";
    }

    /// <summary>Starts a purchase and answers through the callback at once; returns true as the
    /// request was made.</summary>
    public static bool Purchase(string productId, Action<bool> callback)
    {
        UnityEngine.Debug.Log("[Store] purchase " + productId + ": " + (purchasesPaid ? "paid" : "unpaid"));
        if (callback != null)
        {
            callback(purchasesPaid);
        }
        return true;
    }

    internal static void ResetState()
    {
        adDisabled = false;
        purchasesPaid = false;
    }
}
