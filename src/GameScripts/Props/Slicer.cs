/*
 * A blade trap that slices repeatedly while the player is near, in camera view and not far below
 * it. LateUpdate starts or pauses a countdown that fires the Slice animation trigger every
 * sliceDelay seconds. Slice plays the sound, spawns a copy of the effect and opens a 0.1 s window
 * in which a player close to the blade is killed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Slicer : Trap {

	[Header ("Slicer")]
	public Animator anim;
	public BoxCollider boxCollider;
	public GameEffect sliceEffect;
	public bool inactiveWhenBelow = true;
	public float sliceDelay = 0.75f;
	public float distance = 10f;

	internal bool slicing;
	private float sliceTimer;


	public override void Awake () {
		base.Awake ();

		if (Application.isPlaying) {
			sliceEffect.gameObject.SetActive (false);
			boxCollider.enabled = false;
		}
	}

	public override void LateUpdate () {
		if (!Application.isPlaying) {
			base.LateUpdate ();

			// In the editor, the collider size is fixed again on every update.
			boxCollider.size = new Vector3 (1.5f, 4f, 4f);
		
		} else {
			
			if (activated) {
				
				var playerCenter = The.player.transform.position;
				// The player counts as above unless they are more than 3 units below the slicer's
				// origin.
				var playerIsAbove = playerCenter.y > transform.position.y - 3f;
				if (!inactiveWhenBelow)
					playerIsAbove = true;
				
				if (The.player.alive && playerIsAbove) {
					
					if (The.gameCamera.IsInCameraView (transform.position.x) && Vector3.Distance (transform.position, playerCenter + The.player.boxCollider.center) < distance) {
						StartSlicing ();

					} else {
						PauseSlicing ();
					}

					if (slicing) {
						sliceTimer -= Time.deltaTime;
						if (sliceTimer <= 0f) {
							StartSlice ();
							sliceTimer = sliceDelay;
						}
					}
				} else {
					PauseSlicing ();
				}

			}
		}
	}


	private void StartSlicing () {
		if (slicing)
			return;
		slicing = true;

		switch (Var.controlsMode) {
		case ControlsMode.Runner: {
				sliceTimer = 0f;
				break;
			}
		case ControlsMode.Boy: {
				// Runner mode slices at once, while Boy mode waits a random part of sliceDelay,
				// for example 0 to 0.75 s by default.
				sliceTimer = Random.value * sliceDelay;
				break;
			}
		}

	}

	private void PauseSlicing () {
		if (!slicing)
			return;
		slicing = false;
	}

	private void StartSlice () {
		anim.SetTrigger ("Slice");
	}

	public void Slice () {
		var snd = Audio.PlayClipAt (The.sounds.slicer, transform.position, 1f, 1f, true);
		if (snd && snd.source) {
			snd.source.minDistance = 10f;
			snd.source.maxDistance = 20f;
		}
		var effect = Instantiate (sliceEffect, sliceEffect.transform.position, sliceEffect.transform.rotation);
		effect.transform.SetParent (transform);
		effect.gameObject.SetActive (true);
		StartCoroutine (SliceMoment ());
	}

	private IEnumerator SliceMoment () {
		const float duration = 0.1f;
		var t = 0f;
		while (t < duration) {
			t += Time.deltaTime;
			var playerCenter = The.player.transform.position + The.player.boxCollider.center;
			if (The.player.alive) {
				// For example, a slicer at (10, 5) kills a player centered at (10.3, 6) and moves
				// them to (10, 3.2, 0).
				if (Mathf.Abs (transform.position.x - playerCenter.x) < 0.5f) {
					if (Mathf.Abs (transform.position.y - playerCenter.y) < 2f) {
						The.player.Death (Pawn.DeathType.Slicer, transform);
						The.player.transform.position = new Vector3 (transform.position.x, transform.position.y - 1.8f, 0f);
					}
				}
			}
			yield return null;
		}
	}
}
