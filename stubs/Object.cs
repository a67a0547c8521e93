// Stand-in for the Unity engine (Object, ScriptableObject, assets, attributes, yield instructions); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		static int lastId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal int id = ++lastId;
		internal string m_name = "";

		public string name {
			get { return this is Component c ? c.gameObject.m_name : m_name; }
			set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
		}
		public int GetInstanceID () => id;

		static bool Dead (Object o) => ReferenceEquals (o, null) || o.destroyed;
		public static bool operator == (Object a, Object b) {
			bool x = Dead (a), y = Dead (b);
			return x || y ? x && y : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) => !(a == b);
		public static implicit operator bool (Object o) => !Dead (o);
		public override bool Equals (object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode () => id;
		public override string ToString () => name + " (" + GetType ().FullName + ")";

		public static void Destroy (Object obj, float t = 0f) { Host.Destroy (obj, t); }
		public static void DestroyImmediate (Object obj) { Host.DestroyNow (obj); }
		public static void DontDestroyOnLoad (Object target) { }

		public static Object Instantiate (Object original) => Host.Clone (original, null, false, default (Vector3), default (Quaternion), false);
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) => Host.Clone (original, null, true, position, rotation, false);
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation, Transform parent) => Host.Clone (original, parent, true, position, rotation, false);
		public static Object Instantiate (Object original, Transform parent) => Host.Clone (original, parent, false, default (Vector3), default (Quaternion), false);
		public static Object Instantiate (Object original, Transform parent, bool instantiateInWorldSpace) => Host.Clone (original, parent, false, default (Vector3), default (Quaternion), instantiateInWorldSpace);
		public static T Instantiate<T> (T original) where T : Object => (T) Instantiate ((Object) original);
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object => (T) Instantiate ((Object) original, position, rotation);
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T) Instantiate ((Object) original, position, rotation, parent);
		public static T Instantiate<T> (T original, Transform parent) where T : Object => (T) Instantiate ((Object) original, parent);
		public static T Instantiate<T> (T original, Transform parent, bool worldPositionStays) where T : Object => (T) Instantiate ((Object) original, parent, worldPositionStays);

		public static T FindObjectOfType<T> () where T : Object {
			var all = FindObjectsOfType<T> ();
			return all.Length > 0 ? all [0] : null;
		}
		public static T[] FindObjectsOfType<T> () where T : Object {
			var list = new List<T> ();
			foreach (var g in Host.gameObjects) {
				if (!g.live || g.destroyed)
					continue;
				if (g is T x)
					list.Add (x);
				foreach (var c in g.components)
					if (c is T t)
						list.Add (t);
			}
			return list.ToArray ();
		}
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T> () where T : ScriptableObject => (T) CreateInstance (typeof (T));
		public static ScriptableObject CreateInstance (Type type) {
			var o = (ScriptableObject) Activator.CreateInstance (type, true);
			Host.Send (o, "Awake");
			Host.Send (o, "OnEnable");
			return o;
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount => vertices.Length;
		public void Clear () { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
		public void RecalculateNormals () { }
		public void RecalculateBounds () {
			if (vertices.Length == 0) {
				bounds = new Bounds ();
				return;
			}
			var b = new Bounds (vertices [0], Vector3.zero);
			foreach (var v in vertices)
				b.Encapsulate (v);
			bounds = b;
		}
	}

	public class Shader : Object {
		public static Shader Find (string name) => new Shader { m_name = name };
	}

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		Dictionary<string, float> floats = new Dictionary<string, float> ();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture> ();
		public Shader shader { get; set; }
		public Material () { }
		public Material (Shader shader) { this.shader = shader; }
		public Material (Material source) {
			Host.CopyFields (source, this, null);
			m_name = source.m_name;
		}
		public Color color { get { return GetColor ("_Color"); } set { SetColor ("_Color", value); } }
		public Texture mainTexture { get { return GetTexture ("_MainTex"); } set { SetTexture ("_MainTex", value); } }
		public void SetColor (string name, Color value) { colors [name] = value; }
		public Color GetColor (string name) => colors.TryGetValue (name, out var c) ? c : Color.white;
		public void SetFloat (string name, float value) { floats [name] = value; }
		public float GetFloat (string name) => floats.TryGetValue (name, out var f) ? f : 0;
		public void SetInt (string name, int value) { floats [name] = value; }
		public int GetInt (string name) => (int) GetFloat (name);
		public void SetTexture (string name, Texture value) { textures [name] = value; }
		public Texture GetTexture (string name) => textures.TryGetValue (name, out var t) ? t : null;
		public bool HasProperty (string name) => true;
	}

	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { m_name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float) lengthSamples / frequency };
		}
	}

	public class RuntimeAnimatorController : Object { }

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Coroutine waiter;
		internal string invoke;
		internal bool done;
		internal int kind, frame;
		internal double until;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext () => keepWaiting;
		public void Reset () { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		internal float seconds;
		public WaitForSecondsRealtime (float time) { seconds = time; }
		public override bool keepWaiting => false;
	}

	public sealed class WaitUntil : CustomYieldInstruction {
		Func<bool> predicate;
		public WaitUntil (Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate ();
	}

	public sealed class WaitWhile : CustomYieldInstruction {
		Func<bool> predicate;
		public WaitWhile (Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate ();
	}

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute {
		public readonly string header;
		public HeaderAttribute (string header) { this.header = header; }
	}

	public sealed class RangeAttribute : PropertyAttribute {
		public readonly float min, max;
		public RangeAttribute (float min, float max) { this.min = min; this.max = max; }
	}

	public class TooltipAttribute : PropertyAttribute {
		public readonly string tooltip;
		public TooltipAttribute (string tooltip) { this.tooltip = tooltip; }
	}

	[AttributeUsage (AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute {
		public readonly float height;
		public SpaceAttribute () { height = 8; }
		public SpaceAttribute (float height) { this.height = height; }
	}

	public class TextAreaAttribute : PropertyAttribute {
		public TextAreaAttribute () { }
		public TextAreaAttribute (int minLines, int maxLines) { }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute {
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage (AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute {
		public ContextMenu (string itemName) { }
	}
}
