/*
 * Turns a platform into a one-shot switch. When a pawn that can interact steps on it or grabs it,
 * it plays a click and sinks its mesh. It also opens or closes linked gates, turns linked traps on
 * or off and starts linked blocks. The pressed flag stops it firing again until Restart clears it.
 * In the editor, gizmos draw lines to targets: blue for opening, enabling and moving, red for
 * closing and disabling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PressurePlate : Platform {

	[Header("Pressure plate")]
	public bool openFinishDoor;
	public bool active;

	[Header("Gates")]
	public Gate[] openGates;
	public Gate[] closeGates;

	[Header("Traps")]
	public Trap[] enableTraps;
	public Trap[] disableTraps;

	[Header("Pressure plates")]
	public PressurePlate[] enablePressurePlates;
	public PressurePlate[] disablePressurePlates;

	[Header("Blocks")]
	public Block[] moveBlocks;


	internal bool pressed;


	public override void StepOn (Pawn pawn) {
		base.StepOn (pawn);

		// A null pawn also presses the plate, so a press can be forced without any pawn.
		if (pawn == null || pawn.canInteract)
			Press ();
	}

	public override void GrabOnto (Pawn pawn) {
		base.GrabOnto (pawn);

		if (pawn == null || pawn.canInteract)
			Press ();
	}

	private void Press () {
		// Guards the whole chain so repeated contacts do nothing; only Restart clears the flag.
		if (pressed)
			return;
		pressed = true;

		Audio.PlayClip (The.sounds.buttonPress);
		StartCoroutine (PressAnimation ());

		// Null slots in any of the target arrays are skipped.
		foreach (Gate gate in openGates) {
			if (gate == null)
				continue;
			gate.Open ();
		}
		foreach (Gate gate in closeGates) {
			if (gate == null)
				continue;
			gate.Close ();
		}
		foreach (Trap trap in enableTraps) {
			if (trap == null)
				continue;
			trap.Activate ();
		}
		foreach (Trap trap in disableTraps) {
			if (trap == null)
				continue;
			trap.Deactivate ();
		}
		foreach (Block block in moveBlocks) {
			if (block == null)
				continue;
			// A block that is already moving is left alone rather than restarted.
			if (!block.moving)
				block.StartMove ();
		}
	}

	private IEnumerator PressAnimation () {
		var t = 0f;
		var origY = meshRend.transform.localPosition.y;
		while (t < 1f) {
			// A rate of 10 per second makes the press take about 0.1 s. On the last frame t can
			// pass 1, which Mathf.Lerp and Color.Lerp clamp.
			t += Time.deltaTime * 10f;
			var y = Mathf.Lerp (origY, -0.05f, t);
			var col = Color.Lerp (Color.white, new Color(0.8f, 0.8f, 0.8f), t);
			// x and z are forced to 0, so the mesh sits centered under the plate.
			meshRend.transform.localPosition = new Vector3(0f, y, 0f);
			meshRend.material.SetColor ("_Color", col);
			yield return null;
		}
	}

	public override void Restart () {
		if (The.world && The.world.environment) {
			if (pressed) {
				// Only the plate's visuals are reset here; linked gates, traps and blocks keep
				// their current state.
				pressed = false;
				meshRend.material.SetColor ("_Color", Color.white);
				meshRend.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
		}
	}


	private void OnDrawGizmos () {
		Gizmos.color = Color.blue;
		if (openGates != null && openGates.Length > 0) {
			foreach (Gate g in openGates) {
				if (g == null)
					continue;
				Gizmos.DrawLine (transform.position, g.transform.position);
				Gizmos.DrawSphere (g.transform.position, 0.2f);
			}
		}
		if (enableTraps != null && enableTraps.Length > 0) {
			foreach (Trap t in enableTraps) {
				if (t == null)
					continue;
				Gizmos.DrawLine (transform.position, t.transform.position);
				Gizmos.DrawSphere (t.transform.position, 0.2f);
			}
		}
		if (moveBlocks != null && moveBlocks.Length > 0) {
			foreach (Block b in moveBlocks) {
				if (b == null)
					continue;
				Gizmos.DrawLine (transform.position, b.transform.position);
				Gizmos.DrawSphere (b.transform.position, 0.2f);
			}
		}

		Gizmos.color = Color.red;
		if (closeGates != null && closeGates.Length > 0) {
			foreach (Gate g in closeGates) {
				if (g == null)
					continue;
				Gizmos.DrawLine (transform.position, g.transform.position);
				Gizmos.DrawSphere (g.transform.position, 0.2f);
			}
		}
		if (disableTraps != null && disableTraps.Length > 0) {
			foreach (Trap t in disableTraps) {
				if (t == null)
					continue;
				Gizmos.DrawLine (transform.position, t.transform.position);
				Gizmos.DrawSphere (t.transform.position, 0.2f);
			}
		}
	}
}
