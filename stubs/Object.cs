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
		
		public static T Instantiate<T> (T original) where T : Object => (T) Host.Clone (original, null, false, default (Vector3), default (Quaternion), false);
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object => (T) Host.Clone (original, null, true, position, rotation, false);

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
		public static T CreateInstance<T> () where T : ScriptableObject {
			var o = (T) Activator.CreateInstance (typeof (T), true);
			Host.Send (o, "Awake");
			Host.Send (o, "OnEnable");
			return o;
		}
	}

	public class Mesh : Object { }

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		Dictionary<string, float> floats = new Dictionary<string, float> ();
		/// <summary>
		/// Unity has no parameterless Material constructor, because a material there needs a shader
		/// or a source material.
		/// </summary>
		public Material () { }
		public Material (Material source) {
			Host.CopyFields (source, this, null);
			m_name = source.m_name;
		}
		public void SetColor (string name, Color value) { colors [name] = value; }
		public void SetFloat (string name, float value) { floats [name] = value; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object {
		/// <summary>
		/// Nothing sets this, so every clip reports a length of 0 here, unlike Unity, which gives
		/// the clip's duration in seconds.
		/// </summary>
		public float length { get; }
	}

	public sealed class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal Coroutine waiter;
		internal bool done;
		internal int kind, frame;
		internal double until;
	}

	public sealed class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage (AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute {
		/// <summary>
		/// The header text is dropped in this stub, while Unity keeps it in the attribute's header
		/// field.
		/// </summary>
		public HeaderAttribute (string header) { }
	}

	public sealed class RangeAttribute : PropertyAttribute {
		/// <summary>
		/// The limits are dropped in this stub, while Unity keeps them in the attribute's min and
		/// max fields.
		/// </summary>
		public RangeAttribute (float min, float max) { }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute {
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}
}
