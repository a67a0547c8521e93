using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show slicers, triggers, the finish door's stairs, the sword and enemies. </summary>
	public static partial class Scene {

		static void TrapPatterns (List<Pattern> patterns) {
		}

		static void TrapLevels (List<Level> levels, FullEnvironment[] environments) {
		}
	}
}
