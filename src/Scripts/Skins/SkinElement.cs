/*
 * Base data for every shop entry: which body slot it fits, whether it is a wearable piece, a
 * get-gems entry or another kind, and its icon and equip sound.
 */
using UnityEngine;

public class SkinElement : MonoBehaviour {

	public enum Type {
		Legs,
		Torso,
		Head,
		Weapon
	}

	public enum GeneralType {
		None,
		SkinElement,
		GetGems,
		Special
	}

	public enum Priority {
		Normal,
		High
	}

	[Header ("Skin Element")]
	public Type type;
	public GeneralType generalType = GeneralType.SkinElement;
	public Priority priority;
	public bool alwaysUnlocked;
	public Sprite icon;
	public AudioGroup equipSound;
}
