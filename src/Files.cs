/*
 * Caches Resources loads by path so each asset is loaded from disk once, with generic objects and
 * sprites kept in separate dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Files
{
	private static Dictionary<string, Object> objects = new Dictionary<string, Object>();
	private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	public static T GetObject<T>(string path) where T : Object
	{
		Object result;
		if(!objects.TryGetValue(path, out result))
		{
			result = Resources.Load<T>(path);
			// A null result is cached too, so a missing asset is not retried. The cache is keyed
			// by path alone, so a later call with a different T casts whatever the first call
			// stored.
			objects[path] = result;
		}
		return (T)result;
	}

	public static Sprite GetSprite(string path)
	{
		Sprite result;
		if(!sprites.TryGetValue(path, out result))
		{
			result = Resources.Load<Sprite>(path);
			sprites[path] = result;
		}
		return result;
	}
}
