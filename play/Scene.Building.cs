using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show level building, potions, footsteps and tutorial elements. </summary>
	public static partial class Scene {

		static void BuildingPatterns (List<Pattern> patterns) {
		}

		static void BuildingLevels (List<Level> levels, FullEnvironment[] environments) {
		}
	}
}
