/*
 * A weapon skin. Each LateUpdate copies the rotation of the parent hand, or eases toward it when
 * smoothRotation is set. DetatchRigidbody turns the weapon loose as a physics body with the given
 * velocities. FadeOutTrail fades the trail's alpha to zero over 0.2 seconds and then stops
 * emitting.
 */
using System.Collections;
using UnityEngine;

public class Weapon : SkinElement {

	[Header ("Weapon")]
	public WeaponTrail trail;
	public Rigidbody body;
	public float rotationSmoothing = 15f;

	internal bool smoothRotation;
	Quaternion smoothedRotation = Quaternion.identity;

	void LateUpdate () {
		// Once detached with no parent, the rigidbody alone drives the rotation.
		if (!transform.parent)
			return;
		Quaternion handRotation = transform.parent.rotation;
		// Lerps by rotationSmoothing times deltaTime. At 15 and 60 fps, each frame closes a
		// quarter of the remaining angle.
		smoothedRotation = smoothRotation ? Quaternion.Lerp (smoothedRotation, handRotation, rotationSmoothing * Time.deltaTime) : handRotation;
		transform.rotation = smoothedRotation;
	}

	public void DetatchRigidbody (Vector3 velocity, Vector3 angularVelocity) {
		transform.SetParent (null);
		trail.emit = false;
		body.isKinematic = false;
		body.velocity = velocity;
		body.angularVelocity = angularVelocity;
	}

	public void FadeOutTrail () {
		StartCoroutine (FadeOutTrailSequence ());
	}

	IEnumerator FadeOutTrailSequence () {
		Color startTint = trail.colorTint;
		float t = 0;
		while (t < 1) {
			t += Time.deltaTime / 0.2f;
			trail.colorTint = new Color (startTint.r, startTint.g, startTint.b, Mathf.Lerp (startTint.a, 0, t));
			yield return null;
		}
		trail.emit = false;
	}
}
