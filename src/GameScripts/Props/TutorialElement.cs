/*
 * Shows the tutorial graphics for the current controls mode, rechecked on every enable so a mode
 * change shows up when the element is reactivated.
 */
using UnityEngine;

public class TutorialElement : MonoBehaviour {

	public GameObject oneTapGraphics;
	public GameObject classicGraphics;

	private void Awake () {
		Refresh ();
	}

	private void OnEnable () {
		Refresh ();
	}

	private void Refresh () {
		oneTapGraphics.SetActive (Var.controlsMode == ControlsMode.Runner);
		classicGraphics.SetActive (Var.controlsMode == ControlsMode.Boy);
	}

}
