// Stand-in for the Unity engine (camera, light, renderers, audio, particles: data holders without output); not Unity's code.
using System;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60;
		public Color backgroundColor { get; set; }
		public Vector2 lensShift { get; set; }
		/// <summary>
		/// This stub's aspect is read-only and always equals the screen ratio, unlike Unity, where
		/// Camera.aspect can be set.
		/// </summary>
		public float aspect => (float) Screen.width / Screen.height;

		// First enabled camera on an active object tagged "MainCamera".
		public static Camera main {
			get {
				foreach (var c in Host.specials)
					if (c is Camera cam && !cam.destroyed && cam.go.live && cam.enabled && cam.go.tag == "MainCamera")
						return cam;
				return null;
			}
		}

		// The lens shift moves the projection centre by lensShift times the viewport size.
		public Ray ScreenPointToRay (Vector3 position) {
			float tan = Mathf.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = position.x / Screen.width * 2 - 1 + 2 * lensShift.x, y = position.y / Screen.height * 2 - 1 + 2 * lensShift.y;
			return new Ray (transform.position, transform.rotation * new Vector3 (x * tan * aspect, y * tan, 1));
		}
	}

	public class Light : Behaviour {
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1;
	}

	public class Renderer : Component {
		bool m_Enabled = true;
		[NonSerialized] bool instanced;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		Material[] sharedMaterials = new Material[1];
		// Like Unity: the first use of material(s) gives this renderer its own copies.
		void Instance () {
			if (instanced)
				return;
			instanced = true;
			var m = sharedMaterials;
			for (int i = 0; i < m.Length; i++)
				m [i] = m [i] != null ? new Material (m [i]) { m_name = m [i].m_name + " (Instance)" } : new Material ();
		}
		public Material material {
			get { Instance (); return sharedMaterials.Length > 0 ? sharedMaterials [0] : null; }
			set {
				if (sharedMaterials.Length == 0)
					sharedMaterials = new Material[1];
				sharedMaterials [0] = value;
			}
		}
		public Material[] materials {
			get { Instance (); return (Material[]) sharedMaterials.Clone (); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}

	public class Cloth : Component {
		public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
		/// <summary>
		/// This stub's ClearTransformMotion does nothing, unlike Unity, where it keeps pending
		/// transform changes from moving the cloth simulation.
		/// </summary>
		public void ClearTransformMotion () { }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
	}

	// Sound data; no output.
	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1;
		public float maxDistance { get; set; } = 500;
		public void Play () { }
		public void Stop () { }
	}

	public enum ParticleSystemStopBehavior { StopEmitting = 1 }

	// Particle data; no particles.
	public class ParticleSystem : Component {
		Vector3 shapeScale = Vector3.one;
		Color startColor = Color.white;
		MinMaxCurve velocityX;

		public void Play (bool withChildren = true) { }
		public void Stop (bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { }

		public MainModule main => new MainModule { ps = this };
		public ShapeModule shape => new ShapeModule { ps = this };
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { ps = this };

		public struct MinMaxCurve {
			internal float min, max;
			public MinMaxCurve (float min, float max) { this.min = min; this.max = max; }
		}
		public struct MinMaxGradient {
			internal Color color;
			public static implicit operator MinMaxGradient (Color color) => new MinMaxGradient { color = color };
		}
		public struct MainModule {
			internal ParticleSystem ps;
			public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value.color; } }
		}
		public struct ShapeModule {
			internal ParticleSystem ps;
			public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
		}
		public struct VelocityOverLifetimeModule {
			internal ParticleSystem ps;
			public MinMaxCurve x { get { return ps.velocityX; } set { ps.velocityX = value; } }
		}
	}
}
