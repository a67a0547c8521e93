using UnityEngine;

/// <summary> Colours and lighting of a setting; its material colours every palette-textured mesh. </summary>
[CreateAssetMenu (fileName = "Palette", menuName = "PoP/Palette", order = 4)]
public class EnvPalette : ScriptableObject {

	public Material material;

	[Header ("Sky")]
	public Color backgroundColor = Color.black;
	public bool useGradient;
	public Color gradientColor = Color.black;

	[Header ("Lighting")]
	public Color sunColor = Color.white;
	public float sunIntensity = 1;
	public Color ambientColor = Color.white;
	public float ambientIntensity = 1;
}
