/*
 * Small extension helpers: a screen-point hit test of a UI Image against Engine.camera, a mapping
 * from WeaponID to its icon in Caching.mainAtlas, and the forced garbage collection that
 * UI.FadeOut can request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameEngine;


namespace GameEngine
{
	/// <summary>
	/// Static class of utilities
	/// </summary>
	public static class UtilsUI
	{
		public static bool PositionOverImage(this Image value, Vector2 position)
		{
			return value.Raycast(position, Engine.camera);
		}
		
	}
	
	/// <summary>
	/// Static class of utilities
	/// </summary>
	public static class Utils
	{
		public static Sprite GetWeaponIcon(this WeaponID value)
		{
			// Each listed weapon reads a fixed atlas index, and any other WeaponID returns null,
			// so callers must handle a missing icon.
			switch (value)
			{
				case WeaponID.Minigun:
					return Caching.mainAtlas[29];
				
				case WeaponID.Pistol:
					return Caching.mainAtlas[83];
				case WeaponID.Grenade:
					return Caching.mainAtlas[84];
				case WeaponID.AK47:
					return Caching.mainAtlas[85];
				case WeaponID.M16:
					return Caching.mainAtlas[86];
				case WeaponID.Shotgun:
					return Caching.mainAtlas[87];
				case WeaponID.MP5:
					return Caching.mainAtlas[98];
				default:
					return null;
			}	
		}
		
		public static void OptimizeMemory()
		{
			GC.Collect();
		}
	}
}
