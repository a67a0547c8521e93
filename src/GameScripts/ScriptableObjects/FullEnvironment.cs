using UnityEngine;

/// <summary> A setting with its palette, as picked by a Level. </summary>
[CreateAssetMenu (fileName = "Full environment", menuName = "PoP/Full environment", order = 5)]
public class FullEnvironment : ScriptableObject {

	public Environment environment;
	public EnvPalette palette;
}
