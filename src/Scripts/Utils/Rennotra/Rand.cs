using System.Collections.Generic;

namespace Rennotra.Math {

	public static class Rand {

		public static int MinusOrPlusOne () {
			return UnityEngine.Random.value < 0.5f ? -1 : 1;
		}

		/// <summary> Picks count different indexes from min (inclusive) to max (exclusive), repeatably for a seed. </summary>
		public static List<int> GetRandomIndexes (int count, int max, int min, int seed) {
			List<int> indexes = new List<int> ();
			for (int i = min; i < max; i++)
				indexes.Add (i);
			System.Random random = new System.Random (seed);
			List<int> picked = new List<int> ();
			while (picked.Count < count && indexes.Count > 0) {
				int i = random.Next (indexes.Count);
				picked.Add (indexes [i]);
				indexes.RemoveAt (i);
			}
			return picked;
		}
	}
}
