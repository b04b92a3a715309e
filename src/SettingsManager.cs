using System;
using UnityEngine;

/// <summary>
/// Game settings kept between sessions (as JSON in PlayerPrefs), and the wave whose reward the
/// reward scene shows.
/// </summary>
public static class SettingsManager
{
	private const string KEY = "settings";

	[Serializable]
	public class Settings
	{
		/// <summary>
		/// Camera rotation speed, normal and while aiming.
		/// </summary>
		public float sensitivity = 1f;
		public float sensitivityAIM = 0.5f;

		/// <summary>
		/// Scales enemy health and damage; 1 is normal.
		/// </summary>
		public float difficulty = 1f;
	}

	/// <summary>
	/// The stored settings; defaults when nothing was saved.
	/// </summary>
	public static Settings settings
	{
		get
		{
			string json = PlayerPrefs.GetString(KEY, string.Empty);
			return json == string.Empty ? new Settings() : JsonUtility.FromJson<Settings>(json);
		}
	}

	/// <summary>
	/// Set by the mode before the reward scene loads; that scene pays its bonuses.
	/// </summary>
	public static ModeDataSurvival.WaveInfo waveForReward;

	public static float difficultyFactor()
	{
		return settings.difficulty;
	}
}
