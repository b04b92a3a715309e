// Stand-in for the in-app store (IAP), a billing service: there is no store, so prices are unknown
// and every purchase answers unpaid (its callback gets false). adDisabled (ads removed by a
// purchase) stays false unless a test's own call sets it.
using System;

public static class IAP
{
    /// <summary>True when ads were removed by a purchase; never bought here.</summary>
    public static bool adDisabled;

    public static string GetPriceString(string productId)
    {
        return "N/A";
    }

    /// <summary>Starts a purchase and answers unpaid through the callback at once; returns true as
    /// the request was made.</summary>
    public static bool Purchase(string productId, Action<bool> callback)
    {
        UnityEngine.Debug.Log("[Store] purchase " + productId + ": unpaid");
        if (callback != null)
        {
            callback(false);
        }
        return true;
    }

    internal static void ResetState()
    {
        adDisabled = false;
    }
}
