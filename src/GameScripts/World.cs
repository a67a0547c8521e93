/*
 * Registers itself as the shared world and applies an environment's palette to the camera
 * background, sun and ambient light. It also starts the environment's ambient clip and
 * static-batches its children on request.
 */
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour {

	public Environment environment;
	public EnvPalette palette;

	[Header ("Graphics")]
	public Light sunLight;

	[Header ("Audio")]
	public GameSound ambientSource;

	internal List<Brick> generatedCornerBricks = new List<Brick> ();


	private void Awake () {
		The.world = this;

		sunLight.enabled = true;
		// Ambient volume starts at 0, and SetEnvironment only swaps and plays the clip.
		ambientSource.volume = 0f;
	}

	public void SetEnvironment (FullEnvironment env) {
		if (environment == env)
			return;
		
		this.environment = env.environment;
		this.palette = env.palette;

		The.background.cam.backgroundColor = palette.backgroundColor;
		if (palette.useGradient) {
			The.background.gradient.gameObject.SetActive (true);
			The.background.gradient.color = palette.gradientColor;
		} else {
			The.background.gradient.gameObject.SetActive (false);
		}
		if (sunLight) {
			sunLight.color = palette.sunColor;
			sunLight.intensity = palette.sunIntensity;
		}
		RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
		// The color is scaled by the intensity; for example, gray 0.5 with intensity 2 gives full
		// white.
		RenderSettings.ambientLight = palette.ambientColor * palette.ambientIntensity;

		ambientSource.source.clip = environment.ambiance;
		ambientSource.source.Play ();
	}

	public void BatchWorld () {
		BatchChildren (gameObject);
	}

	public void BatchChildren (GameObject parent) {
		var tempRends = new List<GameObject> ();

		var mrs = parent.GetComponentsInChildren<MeshRenderer> (true);
		for (var i = 0; i < mrs.Length; i++) {
			// Inactive renderers are included, and static objects tagged Animated are left out so
			// they can still move.
			if (mrs [i].gameObject.isStatic && mrs [i].gameObject.tag != "Animated")
				tempRends.Add (mrs [i].gameObject);
		}
		StaticBatchingUtility.Combine (tempRends.ToArray (), parent);
	}
}
