/*
 * Each frame turns the d-pad touch plus the arrow keys into analogVec, whose length is capped at
 * 1. A touch contributes its offset from the pad centre measured in pad radii, scaled to screen
 * pixels.
 */
using UnityEngine;

public class ControlsUI : MonoBehaviour {

	public RectTransform dPad;
	public float dPadRadius = 100f;

	internal Vector2 analogVec;
	internal int dPadTouchId = -1;

	void Awake () {
		The.controlsUI = this;
	}

	void Update () {
		Vector2 vec = Vector2.zero;
		int touchId = -1;
		float radius = dPadRadius * The.gameUI.canvas.scaleFactor;
		foreach (Touch t in Input.touches) {
			Vector2 offset = (t.position - (Vector2)dPad.position) / radius;
			// A finger that already holds the pad keeps it even outside the circle. A new finger
			// takes the pad only inside the radius, and only when no finger has been chosen yet
			// this frame.
			if (t.fingerId == dPadTouchId || (touchId == -1 && offset.magnitude < 1)) {
				touchId = t.fingerId;
				vec = offset;
			}
		}
		dPadTouchId = touchId;

		vec.x += (Input.GetKey (KeyCode.RightArrow) ? 1 : 0) - (Input.GetKey (KeyCode.LeftArrow) ? 1 : 0);
		vec.y += (Input.GetKey (KeyCode.UpArrow) ? 1 : 0) - (Input.GetKey (KeyCode.DownArrow) ? 1 : 0);
		// Right plus up gives (1, 1), which is normalized to about (0.71, 0.71).
		analogVec = vec.magnitude > 1 ? vec.normalized : vec;
	}
}
