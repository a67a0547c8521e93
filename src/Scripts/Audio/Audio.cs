using UnityEngine;

public static class Audio {

	public static bool enabled = true;

	/// <summary> Plays a 2D sound. </summary>
	public static void PlayClip (AudioGroup group, float volume = 1) {
		PlayClipAt (group, Vector3.zero, volume, 1, false);
	}

	/// <summary> Plays a sound at a position; the sound object removes itself once the clip is over. </summary>
	public static GameSound PlayClipAt (AudioGroup group, Vector3 position, float volume = 1, float pitch = 1, bool spatial = true) {
		if (!enabled || group == null)
			return null;
		AudioClip clip = group.GetClip ();
		if (!clip)
			return null;

		GameObject soundObject = new GameObject ("Sound " + clip.name);
		soundObject.transform.position = position;
		GameSound sound = soundObject.AddComponent<GameSound> ();
		sound.source = soundObject.AddComponent<AudioSource> ();
		sound.volume = volume * group.volume;
		sound.source.clip = clip;
		sound.source.volume = sound.volume;
		sound.source.pitch = pitch * group.pitch;
		sound.source.spatialBlend = spatial ? 1 : 0;
		sound.source.Play ();
		Object.Destroy (soundObject, clip.length / Mathf.Max (0.1f, sound.source.pitch) + 0.1f);
		return sound;
	}
}
