/// <summary>
/// Groups one tier of shop skin elements by body slot.
/// </summary>
[System.Serializable]
public class SkinTier {
	public SkinElement[] legs;
	public SkinElement[] torsos;
	public SkinElement[] heads;
	public SkinElement[] weapons;
}
