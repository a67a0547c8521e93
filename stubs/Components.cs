// Stand-in for the Unity engine (camera, light, renderers, audio, particles: data holders without output); not Unity's code.
using System;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60;
		public Color backgroundColor { get; set; }
		public Vector2 lensShift { get; set; }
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
		public Material[] sharedMaterials { get; set; } = new Material[1];
		public Material sharedMaterial {
			get { return sharedMaterials.Length > 0 ? sharedMaterials [0] : null; }
			set {
				if (sharedMaterials.Length == 0)
					sharedMaterials = new Material[1];
				sharedMaterials [0] = value;
			}
		}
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
			get { Instance (); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] materials {
			get { Instance (); return (Material[]) sharedMaterials.Clone (); }
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}

	public class TrailRenderer : Renderer {
		public bool emitting { get; set; } = true;
	}

	public class Cloth : Component {
		public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
		public void ClearTransformMotion () { }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
	}

	public class AudioSource : Behaviour {
		[NonSerialized] double startedAt = -1;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1;
		public float maxDistance { get; set; } = 500;
		// Playing until the clip's length has passed (real time), or for ever when looping.
		public bool isPlaying => startedAt >= 0 && clip != null && go.live && enabled
			&& (loop || Host.unscaledTime - startedAt < clip.length / Math.Max (0.01f, Math.Abs (pitch)));
		public void Play () { startedAt = Host.unscaledTime; }
		public void Stop () { startedAt = -1; }
		public void PlayOneShot (AudioClip clip, float volumeScale = 1f) { }
		internal override void OnHostEnable () {
			if (playOnAwake && clip != null)
				Play ();
		}
		internal override void OnHostDisable () { Stop (); }
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component {
		[NonSerialized] double startedAt = -1;
		float duration = 5, lifetimeMin = 5, lifetimeMax = 5, shapeRadius = 1;
		bool loop = true, playOnAwake = true, shapeEnabled = true, velocityEnabled;
		Vector3 shapeScale = Vector3.one;
		Color startColor = Color.white;
		MinMaxCurve velocityX, velocityY, velocityZ;

		// Playing from Play until duration plus particle lifetime have passed (game time), or for ever when looping.
		public bool isPlaying => startedAt >= 0 && go.live && (loop || Host.time - startedAt < duration + lifetimeMax);
		public bool isStopped => !isPlaying;
		public void Play (bool withChildren = true) {
			foreach (var p in Family (withChildren))
				p.startedAt = Host.time;
		}
		public void Stop (bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) {
			foreach (var p in Family (withChildren))
				p.startedAt = -1;
		}
		ParticleSystem[] Family (bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem> (true) : new[] { this };
		internal override void OnHostEnable () {
			if (playOnAwake)
				startedAt = Host.time;
		}
		internal override void OnHostDisable () { startedAt = -1; }

		public MainModule main => new MainModule { ps = this };
		public ShapeModule shape => new ShapeModule { ps = this };
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { ps = this };

		public struct MinMaxCurve {
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
			public MinMaxCurve (float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve (float min, float max) { constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve (float constant) => new MinMaxCurve (constant);
		}
		public struct MinMaxGradient {
			public Color color { get; set; }
			public MinMaxGradient (Color color) { this.color = color; }
			public static implicit operator MinMaxGradient (Color color) => new MinMaxGradient (color);
		}
		public struct MainModule {
			internal ParticleSystem ps;
			public float duration { get { return ps.duration; } set { ps.duration = value; } }
			public bool loop { get { return ps.loop; } set { ps.loop = value; } }
			public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
			public MinMaxCurve startLifetime {
				get { return new MinMaxCurve (ps.lifetimeMin, ps.lifetimeMax); }
				set { ps.lifetimeMin = value.constantMin; ps.lifetimeMax = value.constantMax; }
			}
			public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value.color; } }
		}
		public struct ShapeModule {
			internal ParticleSystem ps;
			public bool enabled { get { return ps.shapeEnabled; } set { ps.shapeEnabled = value; } }
			public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
			public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
		}
		public struct VelocityOverLifetimeModule {
			internal ParticleSystem ps;
			public bool enabled { get { return ps.velocityEnabled; } set { ps.velocityEnabled = value; } }
			public MinMaxCurve x { get { return ps.velocityX; } set { ps.velocityX = value; } }
			public MinMaxCurve y { get { return ps.velocityY; } set { ps.velocityY = value; } }
			public MinMaxCurve z { get { return ps.velocityZ; } set { ps.velocityZ = value; } }
		}
	}
}
