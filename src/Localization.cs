using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of the game by key, read once from the language file Resources/Localization.txt: one
/// "key=value" a line; empty lines and lines starting with '#' are skipped.
/// </summary>
public static class Localization
{
	private const string FILE = "Localization";

	private static Dictionary<string, string> texts;

	/// <summary>
	/// The text for key, or the key itself when the language file has none.
	/// </summary>
	public static string value(string key)
	{
		return value(key, key);
	}

	/// <summary>
	/// The text for key, or defaultValue when the language file has none.
	/// </summary>
	public static string value(string key, string defaultValue)
	{
		if (texts == null)
		{
			Load();
		}
		string text;
		if (key != null && texts.TryGetValue(key, out text))
		{
			return text;
		}
		return defaultValue;
	}

	private static void Load()
	{
		texts = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>(FILE);
		string[] lines = asset.text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}
			int separator = line.IndexOf('=');
			if (separator <= 0)
			{
				continue;
			}
			texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
		}
	}
}
