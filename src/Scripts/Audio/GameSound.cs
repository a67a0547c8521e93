/*
 * Copies its volume field onto its audio source every frame.
 */
using UnityEngine;

public class GameSound : MonoBehaviour {

	public AudioSource source;
	public float volume = 1;

	void Update () {
		if (source)
			source.volume = volume;
	}
}
