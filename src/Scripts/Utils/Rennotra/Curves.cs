using UnityEngine;

namespace Rennotra.Math {

	public static class Curves {

		/// <summary> Ease in and out from (0, 0) to (1, 1). </summary>
		public static AnimationCurve CreateSmoothCurve () {
			return AnimationCurve.EaseInOut (0, 0, 1, 1);
		}
	}
}
