using UnityEngine;

/// <summary>
/// Loads the game's config (Resources/Config.xml) when the game starts: weapon balance, the
/// survival waves and the rampage missions. It runs before every other script's Awake, and only
/// once per process, because the wave and rampage lists are appended to on every load, so a
/// scene reload must not load them again.
/// </summary>
[DefaultExecutionOrder(-3000)]
public class LoadConfigs : MonoBehaviour
{
	private const string FILE = "Config";

	private static bool loaded;

	private void Awake()
	{
		if (loaded)
		{
			return;
		}
		string xml = Resources.Load<TextAsset>(FILE).text;
		WeaponBalanceParser.Load(xml);
		ModeDataSurvival.Load(xml);
		ModeDataRampage.Load(xml);
		loaded = true;
	}
}
