/*
 * Raises and retracts a platform's spikes based on where the player is. LateUpdate decides when to
 * call Activate or Deactivate. Each of these sets a 0.6 s cooldown and runs a coroutine that swaps
 * between the animated model and a statically batched copy used at rest. The activated flag can be
 * set from outside, and Restart restores it. alwaysActive platforms are spiked from Awake and
 * ignore both calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpikePlatform : Platform {

	[Header ("Spikes")]
	public BoxCollider spikeCollider;
	public GameObject modelObject;
	public Transform spikeCenter;
	public MeshRenderer[] rends;
	public bool renderBase = true;
	public bool alwaysActive;

	private GameObject batchedModelObject;


	[Header ("Spike activation")]
	public bool inactiveWhenBelow = true;
	public bool activated = true;
	public float activationRadius = 4f;
	internal bool spiked;
	internal bool animating;
	private float stateTimer;
	private bool playerIsAbove;
	private bool origActivated;


	public override void Awake () {
		base.Awake ();

		if (Application.isPlaying) {
			if (The.world && The.world.environment) {
				origActivated = activated;
				foreach (var rend in rends) {
					rend.material = Environment.GetPaletteMaterial ();
				}
				// alwaysActive spikes start spiked and stay on the static copy from the start.
				if (alwaysActive) {
					if (!spiked) {
						spiked = true;
						animating = false;
						SwitchToStaticModel ();
					}
				}
			}
		}
	}

	public override void LateUpdate () {
		base.LateUpdate ();

		if (Application.isPlaying) {
			if (!alwaysActive) {
				if (activated) {
					if (The.gameLogic.mode != GameMode.MainMenu) {
						if (stateTimer <= 0f) {
							var playerCenter = The.player.transform.position + The.player.boxCollider.center;
							// Both positions are rotated by the negative of the platform's z
							// angle, so "above" is measured along the platform's own up. For a
							// ceiling platform at 180 degrees, a player beneath it in world space
							// counts as above.
							var rot = Quaternion.Euler (0f, 0f, -transform.eulerAngles.z);
							playerIsAbove = (rot * playerCenter).y > (rot * transform.position).y;
							if (!inactiveWhenBelow)
								playerIsAbove = true;
							
							// Only horizontal distance is tested, so height does not matter. For
							// example, radius 4 with the platform at x 10 triggers for a player
							// between x 6 and x 14.
							if (Mathf.Abs (transform.position.x - The.player.transform.position.x) < activationRadius && playerIsAbove) {
								if (!spiked)
									Activate ();
							} else if (!playerIsAbove) {
								// Spikes retract only while the player is below and at or left of
								// the platform. A player who is above but out of range leaves the
								// state unchanged.
								if (transform.position.x >= The.player.transform.position.x && spiked) {
									Deactivate ();
								}
							}
						}
						if (stateTimer > 0f)
							stateTimer -= Time.deltaTime;
					}
				}
			}
		}
	}


	public void Activate () {
		if (spiked || animating || isDisabled || alwaysActive)
			return;
		spiked = true;
		stateTimer = 0.6f; // To prevent further activation
		StartCoroutine (ActivateSequence ());
	}

	public void Deactivate () {
		if (!spiked || animating || isDisabled || alwaysActive)
			return;
		spiked = false;
		stateTimer = 0.6f; // To prevent further deactivation
		StartCoroutine (DeactivateSequence ());
	}


	private IEnumerator ActivateSequence () {
		var waitTime = 0.25f;
		animating = true;

		// Move out
		SwitchToDynamicModel ();
		var snd = Audio.PlayClipAt (The.sounds.spikes, transform.position, 1f, 1f, true);
		if (snd && snd.source) {
			snd.source.minDistance = 10f;
		}
		anim.speed = 1f;
		waitTime = 0.25f;
		anim.SetTrigger ("Activate");
		yield return new WaitForSeconds (waitTime);
		SwitchToStaticModel ();

		animating = false;
	}

	private IEnumerator DeactivateSequence () {
		animating = true;

		// Move back in
		anim.SetTrigger ("Deactivate");
		SwitchToDynamicModel ();
		yield return new WaitForSeconds (0.5f);

		animating = false;
	}

	private void SwitchToStaticModel () {
		// A statically batched mesh cannot move, so the animation plays on the original. The copy
		// replaces the original only while the spikes rest.
		batchedModelObject = Instantiate (modelObject, modelObject.transform.position, modelObject.transform.rotation);
		batchedModelObject.transform.SetParent (transform);
		batchedModelObject.transform.localScale = modelObject.transform.localScale;
		foreach (Transform child in batchedModelObject.transform) {
			child.gameObject.SetActive (true);
		}
		modelObject.gameObject.SetActive (false);
		StaticBatchingUtility.Combine (batchedModelObject);
	}

	private void SwitchToDynamicModel () {
		if (batchedModelObject)
			Destroy (batchedModelObject);
		modelObject.gameObject.SetActive (true);
	}

	public override void Restart () {
		if (The.world && The.world.environment) {
			if (spiked) {
				if (!alwaysActive) {
					SwitchToDynamicModel ();
					anim.Play ("Idle", 0);
					animating = false;
					spiked = false;
					stateTimer = 0f;
				}
			}
			activated = origActivated;
		}
	}


	private void OnDrawGizmos () {
		Gizmos.color = new Color(1f, 0f, 0f, 0.2f);
		Gizmos.DrawWireSphere (transform.position, activationRadius);
	}

	private void OnDrawGizmosSelected () {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, activationRadius);
	}
}
