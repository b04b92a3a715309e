// Stand-in for the prefs helper (PlayerPrefsUtility): booleans stored in PlayerPrefs as int 0/1.
using UnityEngine;

public static class PlayerPrefsUtility
{
    public static bool GetBool(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
