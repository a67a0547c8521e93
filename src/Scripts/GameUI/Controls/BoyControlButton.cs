/*
 * Tags a control button with the single action it stands for.
 */
using UnityEngine;

public class BoyControlButton : MonoBehaviour {

	public enum Type {
		Left,
		Right,
		Jump,
		Attack,
		Pause
	}

	public Type type;
}
