// Stand-in for the Unity engine (player loop, life cycle, coroutines, Instantiate, Destroy); the host's handle. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

	public static class Host {
		public static float frameStep = 1f / 60f;

		internal static List<GameObject> gameObjects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Component> specials = new List<Component> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		static List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>> ();
		internal static double time, fixedTime;
		internal static float deltaTime;
		internal static int frameCount;
		internal static bool inFixed;
		static HashSet<string> reported = new HashSet<string> ();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static readonly Assembly engine = typeof (Host).Assembly;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The live scene objects (not prefabs, not destroyed), active or not.
		public static IEnumerable<GameObject> objects => gameObjects.FindAll (g => !g.destroyed && !g.IsAsset ());

		// Holds go and everything under it out of play, as an asset: no messages, no raycasts, not found.
		public static void Prefab (GameObject go) {
			go.prefab = true;
			Refresh (go);
		}

		// Ends the whole scene; settings (frameStep, fixedDeltaTime, gravity, Screen, PlayerPrefs.filePath) stay.
		public static void Reset () {
			foreach (var g in gameObjects.ToArray ())
				if (!g.destroyed && ReferenceEquals (g.transform.m_parent, null))
					DestroyNow (g);
			foreach (var g in gameObjects)
				g.destroyed = true;
			gameObjects.Clear ();
			behaviours.Clear ();
			specials.Clear ();
			coroutines.Clear ();
			doomed.Clear ();
			reported.Clear ();
			time = fixedTime = 0;
			deltaTime = 0;
			frameCount = 0;
			inFixed = false;
			Input.Clear ();
			// Seeds Random with 0 so that every run repeats the same numbers; Unity seeds it
			// differently at each start.
			Random.InitState (0);
			PlayerPrefs.Clear ();
			Heyzap.HZIncentivizedAd.available = 0;
			EventSystems.EventSystem.current = null;
		}

		// One frame in Unity's order.
		public static void Frame () {
			frameCount++;
			deltaTime = frameStep;
			time += deltaTime;
			Input.NextFrame ();
			RunStarts ();
			float step = Time.fixedDeltaTime;
			// Nothing caps the number of fixed steps in one frame here; Unity limits how far a
			// frame may advance to Time.maximumDeltaTime.
			while (step > 0 && fixedTime + step <= time + 1e-7) {
				fixedTime += step;
				inFixed = true;
				Broadcast ("FixedUpdate");
				foreach (var c in specials.ToArray ())
					if (c is Rigidbody r && !r.destroyed && r.go.live)
						r.Step (step);
				Resume (3);
				inFixed = false;
			}
			RunStarts ();
			Broadcast ("Update");
			Resume (0);
			Broadcast ("LateUpdate");
			// Animators advance after LateUpdate here; in Unity the animation update runs between
			// Update and LateUpdate, so LateUpdate already sees the new pose.
			foreach (var c in specials.ToArray ())
				if (c is Animator a && !a.destroyed && a.go.live && a.enabled)
					a.Tick (deltaTime);
			foreach (var d in doomed.ToArray ())
				if (d.Value <= time + 1e-7) {
					doomed.Remove (d);
					DestroyNow (d.Key);
				}
			gameObjects.RemoveAll (g => g.destroyed);
			behaviours.RemoveAll (m => m.destroyed);
			specials.RemoveAll (c => c.destroyed);
		}

		static void RunStarts () {
			// Start gets at most ten rounds per call, so a chain of more than ten behaviours, each
			// created in another's Start, waits for the next call before it is started; Unity
			// starts every new behaviour before its first Update.
			for (int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach (var m in behaviours.ToArray ())
					if (!m.started && m.on && !m.destroyed) {
						m.started = any = true;
						Send (m, "Start");
					}
				if (!any)
					return;
			}
		}
		static void Broadcast (string message) {
			foreach (var m in behaviours.ToArray ())
				if (m.started && m.on && !m.destroyed)
					Send (m, message);
		}

		// ---- messages ----

		// The most-derived parameterless method of that name in the game's code, any access.
		static MethodInfo FindMethod (Type type, string name) {
			if (!methods.TryGetValue ((type, name), out var found)) {
				for (var t = type; found == null && t != null && t.Assembly != engine; t = t.BaseType)
					found = t.GetMethod (name, Members, null, Type.EmptyTypes, null);
				methods [(type, name)] = found;
			}
			return found;
		}
		internal static void Send (object target, string message) {
			var m = FindMethod (target.GetType (), message);
			if (m == null)
				return;
			var r = Call (target, m, null);
			// A message whose method returns an IEnumerator is started as a coroutine whatever the
			// message, Awake and Update included; Unity allows this for Start and some event
			// messages but refuses it for Awake, Update, FixedUpdate and LateUpdate.
			if (r is IEnumerator e && target is MonoBehaviour mb)
				StartCoroutine (mb, e);
		}
		internal static void SendMessage (GameObject go, string message) {
			foreach (var c in go.components.ToArray ())
				if (c is MonoBehaviour m && !m.destroyed)
					Send (m, message);
		}
		static object Call (object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke (target, args);
			} catch (TargetInvocationException e) {
				Report (e.InnerException);
				return null;
			}
		}
		// Game code's exceptions: printed once per distinct message, then play goes on (as Unity logs and goes on).
		internal static void Report (Exception e) {
			string text = e.GetType ().Name + ": " + e.Message;
			if (!reported.Add (text))
				return;
			string trace = e.StackTrace ?? "";
			int nl = trace.IndexOf ('\n');
			Console.Error.WriteLine ("[exception] " + text + " " + (nl >= 0 ? trace.Substring (0, nl) : trace).Trim ());
		}
		static void Complain (string text) {
			if (reported.Add (text))
				Console.Error.WriteLine ("[error] " + text);
		}

		// ---- life cycle ----

		internal static Component Attach (GameObject go, Type type) {
			var c = (Component) Activator.CreateInstance (type, true);
			c.go = go;
			go.components.Add (c);
			if (c is MonoBehaviour m)
				behaviours.Add (m);
			else if (c is BoxCollider || c is Camera || c is Animator || c is Rigidbody)
				specials.Add (c);
			return c;
		}

		// Brings go and its children in line with their activity: Awake (once) and OnEnable when they come into play,
		// OnDisable when they leave it.
		internal static void Refresh (GameObject go) {
			bool now = !go.destroyed && go.activeInHierarchy && !go.IsAsset ();
			if (now != go.live) {
				go.live = now;
				foreach (var c in go.components.ToArray ()) {
					if (go.live != now)
						break;
					if (now)
						Enable (c);
					else
						Disable (c, true);
				}
			}
			foreach (var t in go.transform.children.ToArray ())
				Refresh (t.go);
		}
		internal static void Enable (Component c) {
			var m = c as MonoBehaviour;
			if (c.destroyed || m == null && c is Behaviour b && !b.enabled)
				return;
			if (m == null) {
				c.OnHostEnable ();
				return;
			}
			if (!m.awoken) {
				m.awoken = true;
				Send (m, "Awake");
			}
			if (m.enabled && m.go.live && !m.on && !m.destroyed) {
				m.on = true;
				Send (m, "OnEnable");
				m.OnHostEnable ();
			}
		}
		internal static void Disable (Component c, bool deactivating) {
			var m = c as MonoBehaviour;
			if (m == null) {
				c.OnHostDisable ();
				return;
			}
			if (deactivating)
				StopCoroutines (m, null, null);
			if (m.on) {
				m.on = false;
				Send (m, "OnDisable");
			}
		}

		internal static void Destroy (Object o, float t) {
			if (o != null)
				doomed.Add (new KeyValuePair<Object, double> (o, time + t));
		}
		internal static void DestroyNow (Object o) {
			if (ReferenceEquals (o, null) || o.destroyed)
				return;
			if (o is Transform tr)
				o = tr.go;
			if (o is GameObject go) {
				var all = go.GetComponentsInChildren<Transform> (true);
				foreach (var t in all)
					if (t.go.live) {
						t.go.live = false;
						foreach (var c in t.go.components.ToArray ())
							Disable (c, true);
					}
				foreach (var t in all) {
					foreach (var c in t.go.components.ToArray ())
						Kill (c);
					t.go.destroyed = true;
				}
				if (!ReferenceEquals (go.transform.m_parent, null))
					go.transform.m_parent.children.Remove (go.transform);
			} else if (o is Component c) {
				if (c.go.live)
					Disable (c, true);
				Kill (c);
				c.go.components.Remove (c);
			} else
				o.destroyed = true;
		}
		static void Kill (Component c) {
			if (c is MonoBehaviour m) {
				StopCoroutines (m, null, null);
				if (m.awoken)
					Send (m, "OnDestroy");
			}
			c.destroyed = true;
		}

		// ---- coroutines ----
		// kind: 0 next frame, 1 game-time seconds, 3 fixed update, 4 nested coroutine.

		internal static Coroutine StartCoroutine (MonoBehaviour m, IEnumerator routine) {
			if (routine == null)
				return null;
			if (!m.go.live) {
				Complain ("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { routine = routine, owner = m };
			coroutines.Add (co);
			Step (co);
			return co;
		}
		static void Step (Coroutine co) {
			bool more;
			try {
				more = co.routine.MoveNext ();
			} catch (Exception e) {
				Report (e);
				more = false;
			}
			if (co.done)
				return;
			if (!more) {
				co.done = true;
				coroutines.Remove (co);
				var w = co.waiter;
				if (w != null && !w.done && w.kind == 4)
					Step (w);
				return;
			}
			object y = co.routine.Current;
			co.frame = frameCount;
			// Null, and any value not matched below, resumes after Update on a later frame; Unity
			// resumes a yielded WaitForEndOfFrame at the end of the same frame.
			co.kind = 0;
			if (y is WaitForSeconds s) {
				co.kind = 1;
				co.until = time + s.seconds;
			} else if (y is WaitForFixedUpdate)
				co.kind = 3;
			else if (y is Coroutine c) {
				if (!c.done) {
					co.kind = 4;
					c.waiter = co;
				}
			} else if (y is IEnumerator e) {
				var child = StartCoroutine (co.owner, e);
				if (child != null && !child.done) {
					co.kind = 4;
					child.waiter = co;
				}
			}
		}
		static void Resume (int kind) {
			foreach (var co in coroutines.ToArray ()) {
				if (co.done || co.kind != kind && !(kind == 0 && co.kind == 1))
					continue;
				bool ready = kind == 3 || co.frame < frameCount && (co.kind == 0 || co.kind == 1 && time + 1e-7 >= co.until);
				if (ready && !co.owner.destroyed && co.owner.go.live)
					Step (co);
			}
		}
		internal static void StopCoroutines (MonoBehaviour m, Coroutine one, IEnumerator routine) {
			foreach (var co in coroutines.ToArray ())
				if (co.owner == m && (one == null && routine == null || co == one || co.routine == routine)) {
					co.done = true;
					coroutines.Remove (co);
				}
		}

		// ---- Instantiate ----

		internal static Object Clone (Object original, Transform parent, bool place, Vector3 position, Quaternion rotation, bool worldStays) {
			if (original == null)
				throw new ArgumentException ("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			var source = original as GameObject ?? (original as Component)?.go;
			if (source == null) {
				var copy = (Object) Create (original.GetType ());
				map [original] = copy;
				CopyFields (original, copy, map);
				copy.m_name = original.m_name + "(Clone)";
				if (copy is ScriptableObject) {
					Send (copy, "Awake");
					Send (copy, "OnEnable");
				}
				return copy;
			}
			var pairs = new List<KeyValuePair<Object, Object>> ();
			var root = CopyTree (source, null, map, pairs);
			foreach (var p in pairs)
				CopyFields (p.Key, p.Value, map);
			root.m_name = source.m_name + "(Clone)";
			Transform t = root.transform;
			if (!place && (parent == null || worldStays)) {
				t.localPosition = source.transform.position;
				t.localRotation = source.transform.rotation;
			}
			if (parent != null)
				t.SetParent (parent, worldStays && !place);
			if (place) {
				t.position = position;
				t.rotation = rotation;
			}
			root.prefab = false;
			Refresh (root);
			return map [original];
		}
		static GameObject CopyTree (GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Object, Object>> pairs) {
			var g = new GameObject (source.m_name, parent == null, source.transform.GetType ());
			map [source] = g;
			pairs.Add (new KeyValuePair<Object, Object> (source, g));
			map [source.transform] = g.transform;
			pairs.Add (new KeyValuePair<Object, Object> (source.transform, g.transform));
			if (parent != null) {
				g.transform.m_parent = parent;
				parent.children.Add (g.transform);
			}
			foreach (var c in source.components)
				if (!(c is Transform)) {
					var copy = Attach (g, c.GetType ());
					map [c] = copy;
					pairs.Add (new KeyValuePair<Object, Object> (c, copy));
				}
			foreach (var child in source.transform.children)
				CopyTree (child.go, g.transform, map, pairs);
			return g;
		}
		static object Create (Type t) => t.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance (t, true) : RuntimeHelpers.GetUninitializedObject (t);

		// Unity's serialization rules: the engine's own state, and the game's public or [SerializeField] fields of
		// serializable types (not static, const, readonly or [NonSerialized]).
		static Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]> ();
		static FieldInfo[] Fields (Type type) {
			if (!fieldCache.TryGetValue (type, out var result)) {
				var list = new List<FieldInfo> ();
				for (var t = type; t != null && t != typeof (object); t = t.BaseType)
					foreach (var f in t.GetFields (Members))
						if (!f.IsDefined (typeof (NonSerializedAttribute), false) && !f.IsLiteral && (t.Assembly == engine
							|| !f.IsInitOnly && (f.IsPublic || f.IsDefined (typeof (SerializeField), false)) && Serializable (f.FieldType, false)))
							list.Add (f);
				fieldCache [type] = result = list.ToArray ();
			}
			return result;
		}
		static bool Serializable (Type t, bool element) {
			if (t.IsPrimitive || t.IsEnum || t == typeof (string) || typeof (Object).IsAssignableFrom (t))
				return true;
			if (t.IsArray)
				return !element && t.GetArrayRank () == 1 && Serializable (t.GetElementType (), true);
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>))
				return !element && Serializable (t.GetGenericArguments () [0], true);
			if (t.Assembly == engine)
				return t.IsValueType || t.IsDefined (typeof (SerializableAttribute), false);
			return t.Assembly != typeof (object).Assembly && !t.IsAbstract && !t.IsGenericType && !typeof (Delegate).IsAssignableFrom (t)
				&& t.IsDefined (typeof (SerializableAttribute), false);
		}
		internal static void CopyFields (object source, object target, Dictionary<Object, Object> map, int depth = 0) {
			foreach (var f in Fields (source.GetType ()))
				f.SetValue (target, CopyValue (f.GetValue (source), map, depth));
		}
		// Deep copy; references to objects inside the copied hierarchy point at their copies.
		static object CopyValue (object v, Dictionary<Object, Object> map, int depth) {
			if (v == null)
				return null;
			if (v is Object o)
				return map != null && map.TryGetValue (o, out var copy) ? copy : o;
			Type t = v.GetType ();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == engine)
				return v;
			if (v is Delegate d) {
				Delegate r = null;
				foreach (var x in d.GetInvocationList ())
					r = Delegate.Combine (r, x.Target is Object target && map != null && map.TryGetValue (target, out var n) ? Delegate.CreateDelegate (x.GetType (), n, x.Method) : x);
				return r;
			}
			if (depth > 10)
				return null;
			if (v is Array a) {
				var r = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue (CopyValue (a.GetValue (i), map, depth + 1), i);
				return r;
			}
			if (v is IList list && t.IsGenericType) {
				var r = (IList) Activator.CreateInstance (t);
				foreach (var e in list)
					r.Add (CopyValue (e, map, depth + 1));
				return r;
			}
			if (v is IDictionary dict) {
				var r = (IDictionary) Activator.CreateInstance (t);
				foreach (DictionaryEntry e in dict)
					r [e.Key] = CopyValue (e.Value, map, depth + 1);
				return r;
			}
			if (t.Assembly == typeof (object).Assembly)
				return v;
			var c = Create (t);
			CopyFields (v, c, map, depth + 1);
			return c;
		}
	}
}
