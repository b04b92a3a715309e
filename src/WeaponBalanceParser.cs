/*
 * Parses per-weapon damage and recoil from XML into a static array indexed by WeaponID, doing the
 * work only on the first call that completes.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;
using GameEngine;

public class WeaponBalanceParser : MonoBehaviour {

	/// <summary>
	/// Sized to the count of WeaponID names and indexed by (int)WeaponID, so it relies on the
	/// values running from 0 to count-1; weapons absent from the XML stay null.
	/// </summary>
	public static WeaponBalance[] list = new WeaponBalance[Enum.GetNames(typeof(WeaponID)).Length];
	static bool loaded = false;

	public static void Load(string xml){

		if (loaded)
			return; 

		var xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xml);

		var root = xmlDoc.ChildNodes[1];

		foreach (XmlNode node in root.ChildNodes) {
			if (node.LocalName != "item") continue;

			WeaponBalance wb = new WeaponBalance();
			// The weapon comes from the item's first attribute, whatever its name, parsed as a
			// WeaponID name.
			WeaponID wt = (WeaponID)Enum.Parse(typeof(WeaponID), node.Attributes.Item(0).InnerText);
			wb.damage = float.Parse(node.SelectSingleNode("damage").InnerText, CultureInfo.InvariantCulture); 
			wb.recoil = float.Parse(node.SelectSingleNode("recoil").InnerText, CultureInfo.InvariantCulture); 

			WeaponBalanceParser.list[(int)wt] = wb;
		}

		// Set only after the whole parse, so a call that throws leaves it false and the next call
		// parses again.
		loaded = true;
	}
}
