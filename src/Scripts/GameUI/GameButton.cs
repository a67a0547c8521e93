/*
 * Refresh paints the button's Image with the colour for its ColorType. The colors array must
 * follow the enum's order.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : MonoBehaviour {

	public enum ColorType {
		Green,
		Purple
	}

	static readonly Color[] colors = {
		new Color (0.35f, 0.8f, 0.3f, 1),
		new Color (0.6f, 0.35f, 0.9f, 1)
	};

	public ColorType color;

	public void Refresh () {
		GetComponent<Image> ().color = colors [(int)color];
	}
}
