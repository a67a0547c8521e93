/*
 * Each LateUpdate shows the trail only while emit is set and pushes colorTint into the trail's
 * material.
 */
using UnityEngine;

public class WeaponTrail : MonoBehaviour {

	public Renderer trailRenderer;
	public Color colorTint = Color.white;
	internal bool emit;

	void LateUpdate () {
		trailRenderer.enabled = emit;
		trailRenderer.material.SetColor ("_TintColor", colorTint);
	}
}
