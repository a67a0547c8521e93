/*
 * Called from Report each frame, this reports slicers, triggers, falls, the camera's XLock
 * position and the finish door. It compares the wasAlive, doorOpen and exiting flags with the
 * previous frame, so each event prints once, on the frame its state changes.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Play {

	public partial class Session {

		/// <summary>
		/// Keeps every slice effect ever seen active, so the count only grows, once per distinct
		/// object.
		/// </summary>
		readonly HashSet<GameObject> slices = new HashSet<GameObject> ();
		bool wasAlive, doorOpen, exiting;

		/// <summary> Output lines for slicers, triggers, the finish door's stairs, the sword and enemies. </summary>
		void TrapLines (Player p) {
			foreach (TilePiece t in The.gameLogic.tilePieces) {
				Slicer slicer = t as Slicer;
				if (!slicer)
					continue;
				foreach (Transform child in slicer.transform)
					if (child.name.StartsWith ("SliceEffect(") && child.gameObject.activeSelf)
						slices.Add (child.gameObject);
				// Called once per slicer, but Watch prints only when the count changes.
				Watch ("slices", slices.Count.ToString ());
			}
			if (The.gameLogic.triggers.Count > 0)
				Watch ("trigger", p.currentTrigger ? p.currentTrigger.type + " x=" + Mathf.RoundToInt (p.currentTrigger.transform.position.x) : "-");
			// The 0.0001 margin lets a time that is a float rounding error short of nextReport
			// still count; Report advances nextReport after this call.
			if (Time.time + 0.0001f >= nextReport && The.gameCamera.type == GameCamera.Type.XLock)
				print (Stamp () + "camera x=" + Num (The.gameCamera.transform.position.x) + " " + The.gameCamera.type);
			Pattern pattern = The.gameLogic.currentPattern;
			// Fires on the single frame in which alive goes from true to false.
			if (wasAlive && !p.alive && p.deathType == Pawn.DeathType.Falling && pattern)
				print (Stamp () + (p.currentTrigger && p.currentTrigger.type == Trigger.Type.Pitfall ? "fell into the " + p.currentTrigger.type + " trigger" : "fell below " + pattern.name + "'s floor y=" + Num (pattern.transform.position.y + pattern.floor)));
			wasAlive = p.alive;
			FinishDoor door = The.finishDoor;
			bool open = door && door.anim.GetBool ("Open");
			if (open && !doorOpen)
				print (Stamp () + "door opened with the player " + Num (Vector3.Distance (p.transform.position, door.transform.position)) + " away");
			doorOpen = open;
			if (door && The.gameLogic.cutscene) {
				Vector3 at = p.transform.position, start = door.stairsStart.position, end = door.stairsEnd.position;
				if (!exiting)
					print (Stamp () + "door used at x=" + Num (at.x) + ", door x=" + Num (door.transform.position.x));
				// The stair ends are matched by exact position equality.
				Watch ("exit", at == end ? "top of the stairs" + Where (at) : at == start ? "foot of the stairs" + Where (at) : at.z > start.z ? "up the stairs" : at.z > 0 ? "into the doorway" : "walks to the door");
			}
			// Remembered so that the "door used" line prints only on the first cutscene frame.
			exiting = door && The.gameLogic.cutscene;
		}

		static string Num (float value) {
			return value.ToString ("0.0", CultureInfo.InvariantCulture);
		}

		static string Where (Vector3 at) {
			return " (" + Num (at.x) + ", " + Num (at.y) + ", " + Num (at.z) + ")";
		}
	}
}
