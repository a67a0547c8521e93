// Stand-in for the Unity engine (math types: vectors, quaternion, colour, Mathf, Random); not Unity's code.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public float magnitude => (float) Math.Sqrt (x * x + y * y);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static float Distance (Vector2 a, Vector2 b) => (a - b).magnitude;
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01 (t); return new Vector2 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static Vector2 operator / (Vector2 a, float d) => new Vector2 (a.x / d, a.y / d);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public override bool Equals (object o) => o is Vector2 v && x == v.x && y == v.y;
		public override int GetHashCode () => x.GetHashCode () ^ (y.GetHashCode () << 2);
		public override string ToString () => "(" + Mathf.F (x) + ", " + Mathf.F (y) + ")";
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 down => new Vector3 (0, -1, 0);
		public static Vector3 right => new Vector3 (1, 0, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 back => new Vector3 (0, 0, -1);
		/// <summary>
		/// Any index other than 0 or 1 reads or writes z in this stub, unlike Unity, which throws
		/// IndexOutOfRangeException for an index outside 0 to 2.
		/// </summary>
		public float this [int i] {
			get { return i == 0 ? x : i == 1 ? y : z; }
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float) Math.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized => Normalize (this);
		public void Normalize () { this = Normalize (this); }
		public static Vector3 Normalize (Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Min (Vector3 a, Vector3 b) => new Vector3 (Math.Min (a.x, b.x), Math.Min (a.y, b.y), Math.Min (a.z, b.z));
		public static Vector3 Max (Vector3 a, Vector3 b) => new Vector3 (Math.Max (a.x, b.x), Math.Max (a.y, b.y), Math.Max (a.z, b.z));
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01 (t); return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);
		public static bool operator == (Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals (object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode () => x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2);
		public override string ToString () => "(" + Mathf.F (x) + ", " + Mathf.F (y) + ", " + Mathf.F (z) + ")";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			axis = axis.normalized;
			double h = angle * Mathf.Deg2Rad * 0.5;
			float s = (float) Math.Sin (h);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float) Math.Cos (h));
		}
		// Unity order: z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) => AngleAxis (y, Vector3.up) * AngleAxis (x, Vector3.right) * AngleAxis (z, Vector3.forward);
		public Vector3 eulerAngles {
			get {
				float r12 = 2 * (y * z - w * x);
				float ex, ey, ez;
				if (Math.Abs (r12) < 0.99999f) {
					ex = (float) Math.Asin (-r12);
					ey = (float) Math.Atan2 (2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					ez = (float) Math.Atan2 (2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				} else {
					ex = (float) (r12 < 0 ? Math.PI / 2 : -Math.PI / 2);
					ey = (float) Math.Atan2 (-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
					ez = 0;
				}
				return new Vector3 (Mathf.Repeat (ex * Mathf.Rad2Deg, 360), Mathf.Repeat (ey * Mathf.Rad2Deg, 360), Mathf.Repeat (ez * Mathf.Rad2Deg, 360));
			}
		}
		public Quaternion normalized {
			get {
				float m = (float) Math.Sqrt (x * x + y * y + z * z + w * w);
				return m < 1e-6f ? identity : new Quaternion (x / m, y / m, z / m, w / m);
			}
		}
		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);
		public static float Dot (Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static Quaternion LookRotation (Vector3 forward) => LookRotation (forward, Vector3.up);
		public static Quaternion LookRotation (Vector3 forward, Vector3 up) {
			Vector3 f = forward.normalized;
			// A zero forward gives identity silently here, while Unity also logs a message that
			// the look rotation viewing vector is zero.
			if (f == Vector3.zero)
				return identity;
			Vector3 r = Vector3.Cross (up, f);
			if (r.sqrMagnitude < 1e-10f)
				return FromToRotation (Vector3.forward, f);
			r.Normalize ();
			Vector3 u = Vector3.Cross (f, r);
			return FromAxes (r, u, f);
		}
		static Quaternion FromAxes (Vector3 r, Vector3 u, Vector3 f) {
			float t = r.x + u.y + f.z;
			Quaternion q;
			if (t > 0) {
				float s = (float) Math.Sqrt (t + 1) * 2;
				q = new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			} else if (r.x > u.y && r.x > f.z) {
				float s = (float) Math.Sqrt (1 + r.x - u.y - f.z) * 2;
				q = new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			} else if (u.y > f.z) {
				float s = (float) Math.Sqrt (1 + u.y - r.x - f.z) * 2;
				q = new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			} else {
				float s = (float) Math.Sqrt (1 + f.z - r.x - u.y) * 2;
				q = new Quaternion ((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
			}
			return q.normalized;
		}
		public static Quaternion FromToRotation (Vector3 from, Vector3 to) {
			Vector3 a = from.normalized, b = to.normalized;
			float d = Vector3.Dot (a, b);
			if (d < -0.999999f) {
				Vector3 axis = Vector3.Cross (Vector3.right, a);
				if (axis.sqrMagnitude < 1e-6f)
					axis = Vector3.Cross (Vector3.up, a);
				return AngleAxis (180, axis);
			}
			Vector3 c = Vector3.Cross (a, b);
			return new Quaternion (c.x, c.y, c.z, 1 + d).normalized;
		}
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01 (t);
			if (Dot (a, b) < 0)
				b = new Quaternion (-b.x, -b.y, -b.z, -b.w);
			return new Quaternion (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
		}
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross (u, v);
			return v + q.w * t + Vector3.Cross (u, t);
		}
		public override bool Equals (object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
		public override int GetHashCode () => x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2) ^ (w.GetHashCode () >> 1);
		public override string ToString () => "(" + Mathf.F (x) + ", " + Mathf.F (y) + ", " + Mathf.F (z) + ", " + Mathf.F (w) + ")";
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }
		public static Color white => new Color (1, 1, 1);
		public static Color black => new Color (0, 0, 0);
		public static Color red => new Color (1, 0, 0);
		public static Color green => new Color (0, 1, 0);
		public static Color blue => new Color (0, 0, 1);
		public static Color yellow => new Color (1, 0.92156863f, 0.015686275f);
		public static Color Lerp (Color x, Color y, float t) {
			t = Mathf.Clamp01 (t);
			return new Color (x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
		public static Color operator * (Color c, float d) => new Color (c.r * d, c.g * d, c.b * d, c.a * d);
		public override bool Equals (object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
		public override int GetHashCode () => r.GetHashCode () ^ (g.GetHashCode () << 2) ^ (b.GetHashCode () >> 2) ^ (a.GetHashCode () >> 1);
		public override string ToString () => "RGBA(" + string.Join (", ", new[] { r, g, b, a }.Select (f => f.ToString ("F3", CultureInfo.InvariantCulture))) + ")";
	}

	public struct Mathf {
		public const float PI = (float) Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		internal static string F (float f) => f.ToString ("F1", CultureInfo.InvariantCulture);
		public static float Abs (float f) => Math.Abs (f);
		public static float Min (float a, float b) => a < b ? a : b;
		public static float Max (float a, float b) => a > b ? a : b;
		public static int Max (int a, int b) => a > b ? a : b;
		public static float Clamp (float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp (int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01 (float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01 (t);
		public static float InverseLerp (float a, float b, float v) => a != b ? Clamp01 ((v - a) / (b - a)) : 0;
		public static float Repeat (float t, float length) => Clamp (t - Floor (t / length) * length, 0, length);
		public static float DeltaAngle (float a, float b) { float d = Repeat (b - a, 360); return d > 180 ? d - 360 : d; }
		public static float LerpAngle (float a, float b, float t) => a + DeltaAngle (a, b) * Clamp01 (t);
		public static bool Approximately (float a, float b) => Abs (b - a) < Max (1e-6f * Max (Abs (a), Abs (b)), 1.1e-44f);
		public static float Sign (float f) => f >= 0 ? 1 : -1;
		public static float Sin (float f) => (float) Math.Sin (f);
		public static float Cos (float f) => (float) Math.Cos (f);
		public static float Tan (float f) => (float) Math.Tan (f);
		public static float Sqrt (float f) => (float) Math.Sqrt (f);
		public static float Pow (float f, float p) => (float) Math.Pow (f, p);
		public static float Floor (float f) => (float) Math.Floor (f);
		public static int FloorToInt (float f) => (int) Math.Floor (f);
		public static int RoundToInt (float f) => (int) Math.Round (f);
	}

	// Seeded xorshift generator: runs repeat exactly.
	public static class Random {
		static uint s0, s1, s2, s3;
		/// <summary>
		/// The generator always starts from seed 0 here, so every run draws the same sequence until
		/// InitState is called; Unity seeds its generator differently each run.
		/// </summary>
		static Random () { InitState (0); }
		public static void InitState (int seed) {
			s0 = (uint) seed;
			s1 = s0 * 1812433253u + 1;
			s2 = s1 * 1812433253u + 1;
			s3 = s2 * 1812433253u + 1;
		}
		static uint Next () {
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}
		public static float value => (Next () & 0x7FFFFF) / 8388607f;
		public static float Range (float min, float max) => min + (max - min) * value;
		public static int Range (int min, int max) {
			if (min == max)
				return min;
			if (max < min)
				return max + 1 + (int) (Next () % (uint) (min - max));
			return min + (int) (Next () % (uint) (max - min));
		}
		public static Vector3 insideUnitSphere {
			get {
				float z = Range (-1f, 1f), a = Range (0f, 2 * Mathf.PI), r = Mathf.Sqrt (1 - z * z), d = Mathf.Pow (value, 1f / 3f);
				return new Vector3 (r * Mathf.Cos (a), r * Mathf.Sin (a), z) * d;
			}
		}
	}

	public struct Bounds {
		public Vector3 center, extents;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;
		public bool Contains (Vector3 p) {
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public void Encapsulate (Vector3 p) {
			Vector3 a = Vector3.Min (min, p), b = Vector3.Max (max, p);
			extents = (b - a) * 0.5f;
			center = a + extents;
		}
		public override string ToString () => "Center: " + center + ", Extents: " + extents;
	}

	public struct Ray {
		Vector3 o, d;
		public Ray (Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin => o;
		public Vector3 direction => d;
		public Vector3 GetPoint (float distance) => o + d * distance;
	}

	public struct Plane {
		public Vector3 normal;
		public float distance;
		public Plane (Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot (normal, inPoint); }
		public void SetNormalAndPosition (Vector3 inNormal, Vector3 inPoint) { this = new Plane (inNormal, inPoint); }
		public bool Raycast (Ray ray, out float enter) {
			float vd = Vector3.Dot (ray.direction, normal), nd = -Vector3.Dot (ray.origin, normal) - distance;
			if (Mathf.Approximately (vd, 0)) {
				enter = 0;
				return false;
			}
			enter = nd / vd;
			return enter > 0;
		}
	}

	public struct LayerMask {
		int mask;
		public static implicit operator int (LayerMask m) => m.mask;
		public static implicit operator LayerMask (int i) => new LayerMask { mask = i };
	}

	[Serializable]
	public struct Keyframe {
		public float time, value, inTangent, outTangent;
		public Keyframe (float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
	}

	// Hermite curve through its keys, clamped outside them.
	[Serializable]
	public class AnimationCurve {
		/// <summary>
		/// A public array field here, so changing an element changes the curve directly; Unity's
		/// keys property hands back a copy, and changes only take effect when the array is assigned
		/// back.
		/// </summary>
		public Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public static AnimationCurve EaseInOut (float t0, float v0, float t1, float v1) => new AnimationCurve (new Keyframe (t0, v0), new Keyframe (t1, v1));
		public float Evaluate (float t) {
			int n = keys.Length;
			if (n == 0)
				return 0;
			if (t <= keys [0].time)
				return keys [0].value;
			if (t >= keys [n - 1].time)
				return keys [n - 1].value;
			int i = 1;
			while (keys [i].time < t)
				i++;
			Keyframe a = keys [i - 1], b = keys [i];
			float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
