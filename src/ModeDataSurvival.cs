/*
 * Parses survival wave definitions from an XML string into the static waves list. For each wave
 * element it reads an id, hp, damage and loot multipliers, a timeout, a message id, two reward
 * lists and per-enemy counts. Load appends without clearing, so calling it twice duplicates every
 * wave.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using GameEngine;

public class ModeDataSurvival {

	public static List<WaveInfo> waves = new List<WaveInfo>();

	public static void Load(string xml){
		var xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);

		// Same layout as the rampage data: the second top-level node is the root, and its first
		// child holds the wave elements.
		XmlNode modeNode = xmlDoc.ChildNodes[1].ChildNodes[0];
		foreach (XmlNode node in modeNode.ChildNodes){
			if (node.LocalName == "wave"){
				var waveInfo = new WaveInfo();
				// The id comes from the wave's first attribute, whatever that attribute is named.
				waveInfo.id = int.Parse(node.Attributes.Item(0).InnerText);
				// Decimals in the file use a dot, whatever the device's culture.
				waveInfo.hpMultiplicator = float.Parse(node.SelectSingleNode("hpMultiplicator").InnerText, CultureInfo.InvariantCulture);
				// Each of these child elements is required: SelectSingleNode returns null when one
				// is missing, and reading InnerText then throws.
				waveInfo.damageMultiplicator = float.Parse(node.SelectSingleNode("damageMultiplicator").InnerText, CultureInfo.InvariantCulture);
				waveInfo.lootMultiplicator = float.Parse(node.SelectSingleNode("lootMultiplicator").InnerText, CultureInfo.InvariantCulture);
				// nextWaveTimeout is parsed with the device's current culture, unlike the
				// multipliers above.
				waveInfo.nextWaveTimeout = int.Parse(node.SelectSingleNode("nextWaveTimeout").InnerText);
				waveInfo.specialMessageForRampage = node.SelectSingleNode("specialMessageID").InnerText;
				waveInfo.specialMessageID = node.SelectSingleNode("specialMessageID").InnerText;

				// Plain rewards come from bonuses/bonus elements and rampage rewards from
				// bonuses/rampage elements; both read type and value, plus id when the type is
				// Ammo.
				var bonusNodes = node.SelectNodes("bonuses/bonus");
				for (int i=0; i < bonusNodes.Count; i++) {
					var reward = new Types.Reward();
					reward.type = (Types.RewardType)Enum.Parse(typeof(Types.RewardType), bonusNodes[i].Attributes.GetNamedItem("type").Value);
					if (reward.type == Types.RewardType.Ammo){
						reward.data = (WeaponID)Enum.Parse(typeof(WeaponID), bonusNodes[i].Attributes.GetNamedItem("id").Value);
					}
					reward.count = int.Parse(bonusNodes[i].Attributes.GetNamedItem("value").Value);
					waveInfo.bonuses.Add(reward);
				}

				bonusNodes = node.SelectNodes("bonuses/rampage");
				for (int i=0; i < bonusNodes.Count; i++) {
					var reward = new Types.Reward();
					reward.type = (Types.RewardType)Enum.Parse(typeof(Types.RewardType), bonusNodes[i].Attributes.GetNamedItem("type").Value);
					if (reward.type == Types.RewardType.Ammo){
						reward.data = (WeaponID)Enum.Parse(typeof(WeaponID), bonusNodes[i].Attributes.GetNamedItem("id").Value);
					}
					reward.count = int.Parse(bonusNodes[i].Attributes.GetNamedItem("value").Value);
					waveInfo.bonusesRampage.Add(reward);
				}

				// Each zombie element maps an EnemyID name to a count; a repeated type within one
				// wave makes Dictionary.Add throw, and an unknown name makes Enum.Parse throw.
				var balanceNodes = node.SelectNodes("balance/zombie");
				for (int i=0; i < balanceNodes.Count; i++) {
					var enemyId = (EnemyID)Enum.Parse(typeof(EnemyID), balanceNodes[i].Attributes.GetNamedItem("type").Value);
					var count = int.Parse(balanceNodes[i].Attributes.GetNamedItem("count").Value);
					waveInfo.balance.Add(enemyId, count);
				}

				waves.Add(waveInfo);
			}
		}
	}

	[Serializable]
	public class WaveInfo {
		/// <summary>
		/// Load sets every field here except countWave, so these defaults only show on objects
		/// built some other way.
		/// </summary>
		public int id = 1;
		public int countWave = 1;
		public float hpMultiplicator = 1;
		public float damageMultiplicator = 1;
		public float lootMultiplicator = 1;
		public int nextWaveTimeout;
		public string specialMessageID;
		public string specialMessageForRampage;
		public List<Types.Reward> bonuses = new List<Types.Reward>();
		public List<Types.Reward> bonusesRampage = new List<Types.Reward>();
		public Dictionary<EnemyID, int> balance = new Dictionary<EnemyID, int>();
	}
}
