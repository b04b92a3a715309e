using System;
using UnityEngine;

using Random = UnityEngine.Random;

namespace GameEngine
{
	/// <summary>
	/// An integer range set in the inspector; random rolls a value from min to max, both
	/// included.
	/// </summary>
	[Serializable]
	public struct MinMax
	{
		public int min;
		public int max;

		public MinMax(int min, int max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Random.Range excludes its upper bound for integers, hence max + 1.
		/// </summary>
		public int random
		{
			get { return Random.Range(min, max + 1); }
		}
	}
}
