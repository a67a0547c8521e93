using UnityEngine;

/// <summary> A set of interchangeable clips for one sound. </summary>
[CreateAssetMenu (fileName = "Audio group", menuName = "PoP/Audio group", order = 3)]
public class AudioGroup : ScriptableObject {

	public AudioClip[] clips;
	public float volume = 1;
	public float pitch = 1;

	public AudioClip GetClip () {
		if (clips == null || clips.Length == 0)
			return null;
		return clips [Random.Range (0, clips.Length)];
	}
}
