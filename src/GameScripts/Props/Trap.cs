/*
 * Holds a trap's on/off flag and copies it onto a SpikePlatform on the same object. Switching the
 * trap off also retracts that platform's spikes.
 */
using UnityEngine;

public class Trap : TilePiece {

	private SpikePlatform spikePlatform;
	public bool activated = true;
	private bool origActivated;


	public virtual void Awake () {
		if (Application.isPlaying) {
			if (The.world) {
				origActivated = activated;
				Refresh ();
			}
		}
	}

	public virtual void Activate () {
		activated = true;
		Refresh ();
	}

	public virtual void Deactivate () {
		activated = false;
		Refresh ();
	}

	private void Refresh () {
		if (!spikePlatform)
			spikePlatform = GetComponent<SpikePlatform> ();
		
		if (spikePlatform) {
			spikePlatform.activated = activated;
			if (!activated)
				spikePlatform.Deactivate ();
		}
	}

	/// <summary>
	/// Only the flag is restored here; the platform is updated by Refresh in Reset.
	/// </summary>
	public override void Restart () {
		activated = origActivated;
	}

	public override void Reset () {
		base.Reset ();
		Refresh ();
	}
}
