/*
 * Parses rampage definitions from an XML string into the static rampages list, reading each
 * rampage element's bonus rewards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using GameEngine;

public class ModeDataRampage : MonoBehaviour {
  
	public static List<RampageInfo> rampages = new List<RampageInfo>();

	public static void Load(string xml){
		var xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);

		// Takes the document's second top-level node as root (index 0 being, for example, an XML
		// declaration) and its first child as the mode node; any other layout throws or reads the
		// wrong node.
		XmlNode modeNode = xmlDoc.ChildNodes[1].ChildNodes[0];
		// Load appends without clearing rampages, so a second call adds the same entries again.
		foreach (XmlNode node in modeNode.ChildNodes){
			if (node.LocalName == "rampage"){
				var rampageInfo = new RampageInfo();

				var bonusNodes = node.SelectNodes("bonuses/bonus");
				for (int i=0; i < bonusNodes.Count; i++){
					var reward = new Types.Reward();
					reward.type = (Types.RewardType)Enum.Parse(typeof(Types.RewardType), bonusNodes[i].Attributes.GetNamedItem("type").Value);
					// Only Ammo rewards read an id attribute naming a WeaponID; for example
					// type="Ammo" id="AK47" value="60" gives data AK47 and count 60, while other
					// types keep data at its default.
					if (reward.type == Types.RewardType.Ammo){
						reward.data = (WeaponID)Enum.Parse(typeof(WeaponID), bonusNodes[i].Attributes.GetNamedItem("id").Value);
					}
					reward.count = int.Parse(bonusNodes[i].Attributes.GetNamedItem("value").Value);
					rampageInfo.bonuses.Add(reward);
				}
				rampages.Add(rampageInfo);
			}
		}
	}

	[Serializable]
	public class RampageInfo {
		public int id = 1;
		public List<Types.Reward> bonuses = new List<Types.Reward>();
		public Dictionary<EnemyID, int> balance = new Dictionary<EnemyID, int>();
	}
    

}
