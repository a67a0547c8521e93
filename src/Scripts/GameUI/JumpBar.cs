/*
 * Keeps the raw value, while the fill shows it clamped to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpBar : MonoBehaviour {

	public Image fill;
	internal float value;

	public void SetValue (float newValue) {
		value = newValue;
		fill.fillAmount = Mathf.Clamp01 (newValue);
	}
}
