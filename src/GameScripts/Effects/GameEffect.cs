using UnityEngine;

/// <summary> A spawned group of particle systems that removes itself after its lifetime. </summary>
public class GameEffect : MonoBehaviour {

	public ParticleSystem[] particleSystems = new ParticleSystem[0];
	public float lifetime = 3f;

	void Start () {
		foreach (ParticleSystem particles in particleSystems)
			particles.Play ();
		Destroy (gameObject, lifetime);
	}

	public void SetParticleColor (Color color, int index) {
		ParticleSystem.MainModule main = particleSystems [index].main;
		main.startColor = color;
	}
}
