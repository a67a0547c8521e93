using UnityEngine;
using UnityEngine.UI;

/// <summary> The sky behind the level: the background camera and its gradient overlay. </summary>
public class Background : MonoBehaviour {

	public Camera cam;
	public Image gradient;

	void Awake () {
		The.background = this;
	}
}
