// Stand-in for the Unity engine (colliders, raycasts against box colliders, a falling Rigidbody); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Component {
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Every collider except BoxCollider reports a zero-size box at the transform's position
		/// here, while Unity reports the collider's actual world extent.
		/// </summary>
		public virtual Bounds bounds => new Bounds (transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		// World AABB of the oriented box.
		public override Bounds bounds {
			get {
				Vector3 e = size * 0.5f;
				var b = new Bounds (transform.TransformPoint (center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate (transform.TransformPoint (center + new Vector3 ((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class CapsuleCollider : Collider { }

	public class MeshCollider : Collider { }

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	// Not kinematic: each physics step velocity += gravity * dt, position += velocity * dt. No collisions.
	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		internal void Step (float dt) {
			if (isKinematic)
				return;
			velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3 (0, -9.81f, 0);

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Raycast (origin, direction, out RaycastHit hit, maxDistance, layerMask);
		}
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			var hits = Cast (origin, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits [0] : default (RaycastHit);
			return hits.Count > 0;
		}
		public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
			return Cast (origin, direction, maxDistance, layerMask).ToArray ();
		}

		// Hits on enabled box colliders of live active objects in the mask, nearest first.
		// As in Unity, a box that contains the ray's origin is not hit.
		static List<RaycastHit> Cast (Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit> ();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero)
				return hits;
			foreach (var c in Host.specials)
				if (c is BoxCollider b && !b.destroyed && b.enabled && b.go.live && (layerMask & (1 << b.go.layer)) != 0
					&& Hit (b, origin, d, maxDistance, out RaycastHit h))
					hits.Add (h);
			hits.Sort ((x, y) => x.distance.CompareTo (y.distance));
			return hits;
		}

		static bool Hit (BoxCollider b, Vector3 origin, Vector3 d, float maxDistance, out RaycastHit hit) {
			hit = default (RaycastHit);
			Transform t = b.transform;
			Vector3 o = t.InverseTransformPoint (origin), v = t.InverseTransformPoint (origin + d) - o;
			Vector3 lo = b.center - b.size * 0.5f, hi = b.center + b.size * 0.5f;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (v [i]) < 1e-9f) {
					if (o [i] < lo [i] || o [i] > hi [i])
						return false;
					continue;
				}
				float a = (lo [i] - o [i]) / v [i], c = (hi [i] - o [i]) / v [i];
				if (a > c) {
					float s = a;
					a = c;
					c = s;
				}
				near = Math.Max (near, a);
				far = Math.Min (far, c);
			}
			if (near > far || near < 0 || near > maxDistance)
				return false;
			hit = new RaycastHit { point = origin + d * near, distance = near, collider = b };
			return true;
		}
	}

	public static class Physics2D {
		public static Vector2 gravity { get; set; } = new Vector2 (0, -9.81f);
	}
}
