using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show each level piece: ledges, walls, trampolines, traps, triggers, props. </summary>
	public static partial class Scene {

		/// <summary> A hand-hold on a wall face: the pawn grabs it falling past, facing the wall. </summary>
		static Ledge LedgeAt (Transform parent, float x, float y, Pawn.Direction direction, Ledge.Type type) {
			GameObject go = New ("Ledge", parent, x, y);
			Ledge ledge = go.AddComponent<Ledge> ();
			ledge.boxCollider = go.AddComponent<BoxCollider> ();
			ledge.boxCollider.size = new Vector3 (0.4f, 0.4f, 1);
			ledge.boxCollider.center = new Vector3 (0, -0.2f, 0);
			ledge.meshFilter = Model ("Mesh", go.transform).GetComponent<MeshFilter> ();
			ledge.direction = direction;
			ledge.type = type;
			return ledge;
		}

		static void PiecePatterns (List<Pattern> patterns) {
			// Ledges: a half-ledge step, a high edge, a wall with a JumpUp ledge, a wall with a JumpAway ledge
			Pattern ledges = NewPattern ("Ledges", 100, 8);
			Ground (ledges.transform, 0, 16, 0);
			Ground (ledges.transform, 16, 32, 3.5f);
			Ground (ledges.transform, 32, 48, 7.5f, 12);
			Ground (ledges.transform, 48, 60, 3.5f);
			Ground (ledges.transform, 60, 76, 10, 16);
			LedgeAt (ledges.transform, 59.6f, 8, Pawn.Direction.Left, Ledge.Type.JumpUp);
			Ground (ledges.transform, 76, 90, 10, 16);
			Ground (ledges.transform, 90, 100, 18, 24);
			LedgeAt (ledges.transform, 89.6f, 14.5f, Pawn.Direction.Left, Ledge.Type.JumpAway);
			patterns.Add (ledges);
		}

		static void PieceLevels (List<Level> levels, FullEnvironment[] environments) {
			levels.Add (NewLevel ("Level 3 ledges", environments [0], new string[] { "Ledges" }, "End"));
		}
	}
}
