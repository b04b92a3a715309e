/*
 * Wraps PlayerPrefs, storing booleans as 1 or 0 and saving to disk after each write unless
 * autosave is false.
 */
using UnityEngine;

public static class Preferences 
{
	public static bool GetBool(string key)
	{
		// Only a stored 1 reads as true; a missing key defaults to 0 and so reads as false.
		return PlayerPrefs.GetInt(key,0) == 1 ? true : false;
	}
	
	public static void SetBool(string key, bool value, bool autosave = true)
	{
		PlayerPrefs.SetInt(key,value ? 1 : 0);
		if(autosave)
			PlayerPrefs.Save();
	}
	
	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static void SetInt(string key, int value, bool autosave = true)
	{
		PlayerPrefs.SetInt(key, value);
		if(autosave)
		PlayerPrefs.Save();
	}
}
