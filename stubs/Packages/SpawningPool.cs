// Stand-in for the pooling library (DigitalRuby.Pooling): ReturnToCache deactivates the object and
// keeps it in the cache instead of destroying it.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Pooling
{
    public static class SpawningPool
    {
        private static readonly List<GameObject> cache = new List<GameObject>();

        public static void ReturnToCache(GameObject obj)
        {
            obj.SetActive(false);
            if (!cache.Contains(obj))
            {
                cache.Add(obj);
            }
        }

        internal static void ResetState()
        {
            cache.Clear();
        }
    }
}
