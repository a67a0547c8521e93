using UnityEngine;

namespace Play {

	public partial class Session {

		/// <summary> Output lines for level building, potions, footsteps and tutorial elements. </summary>
		void BuildingLines (Player player) {
		}
	}
}
