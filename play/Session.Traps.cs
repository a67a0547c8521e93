using UnityEngine;

namespace Play {

	public partial class Session {

		/// <summary> Output lines for slicers, triggers, the finish door's stairs, the sword and enemies. </summary>
		void TrapLines (Player player) {
		}
	}
}
