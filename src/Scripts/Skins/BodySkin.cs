/*
 * A skin piece that follows the body's skeleton. Setup points its skinned meshes at the base
 * renderer's bones and root bone and gives its cloths its capsule colliders. RefreshCloths clears
 * cloth motion either now or after a delay. ApplyEffect flashes a white rim that fades out over
 * 0.5 seconds.
 */
using System.Collections;
using UnityEngine;

public class BodySkin : SkinElement {

	internal CapsuleCollider[] capsuleColliders;
	/// <summary>
	/// Stays empty until Setup runs, so calling RefreshCloths earlier does nothing.
	/// </summary>
	Cloth[] cloths = new Cloth[0];

	public void Setup (SkinnedMeshRenderer baseRenderer) {
		foreach (SkinnedMeshRenderer r in GetComponentsInChildren<SkinnedMeshRenderer> (true)) {
			r.bones = baseRenderer.bones;
			r.rootBone = baseRenderer.rootBone;
		}
		cloths = GetComponentsInChildren<Cloth> (true);
		foreach (Cloth c in cloths)
			c.capsuleColliders = capsuleColliders;
	}

	public void RefreshCloths (float delay) {
		if (delay > 0) {
			StartCoroutine (RefreshClothsSequence (delay));
			return;
		}
		foreach (Cloth c in cloths)
			c.ClearTransformMotion ();
	}

	IEnumerator RefreshClothsSequence (float delay) {
		yield return new WaitForSeconds (delay);
		// A negative delay sends the call down the immediate branch.
		RefreshCloths (-1f);
	}

	public void ApplyEffect () {
		StartCoroutine (ApplyEffectSequence ());
	}

	IEnumerator ApplyEffectSequence () {
		Renderer[] rends = GetComponentsInChildren<Renderer> ();
		// Reading .material gives each renderer its own material copy, so the flash leaves shared
		// materials untouched.
		foreach (Renderer r in rends)
			r.material.SetColor ("_RimColor", Color.white);
		float t = 0;
		while (t < 1) {
			t += Time.deltaTime / 0.5f;
			foreach (Renderer r in rends) {
				r.material.SetFloat ("_RimMultiplier", Mathf.Lerp (3, 0, t));
				r.material.SetFloat ("_RimPower", Mathf.Lerp (0, 1, t));
			}
			yield return null;
		}
	}
}
