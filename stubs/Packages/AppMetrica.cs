// Stand-in for the analytics service (AppMetrica): a reported event is written to the log.
using UnityEngine;

public class AppMetrica
{
    private static readonly AppMetrica instance = new AppMetrica();

    public static AppMetrica Instance
    {
        get { return instance; }
    }

    public void ReportEvent(string message)
    {
        Debug.Log("[Analytics] " + message);
    }
}
