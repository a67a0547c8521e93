// Stand-in for the Unity engine (Time, Input, Screen, Application, PlayerPrefs, Gizmos, settings); not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

	public static class Time {
		public static float time => (float) (Host.inFixed ? Host.fixedTime : Host.time);
		public static float deltaTime => Host.inFixed ? fixedDeltaTime : Host.deltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input {
		static HashSet<KeyCode> next = new HashSet<KeyCode> (), now = new HashSet<KeyCode> ();
		static bool[] mouseNext = new bool[3], mouseNow = new bool[3];

		public static bool GetKey (KeyCode key) => now.Contains (key);
		public static bool GetMouseButton (int button) => mouseNow [button];
		// The host sets no touches.
		public static Touch[] touches => new Touch[0];

		// Host side: the state set here is seen from the next frame on.
		public static void SetKey (KeyCode key, bool down) {
			if (down)
				next.Add (key);
			else
				next.Remove (key);
		}
		public static void SetMouseButton (int button, bool down) { mouseNext [button] = down; }

		internal static void NextFrame () {
			now = new HashSet<KeyCode> (next);
			mouseNow = (bool[]) mouseNext.Clone ();
		}
		internal static void Clear () {
			next.Clear ();
			now.Clear ();
			mouseNext = new bool[3];
			mouseNow = new bool[3];
		}
	}

	public enum KeyCode {
		X = 120, Z = 122,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public static class Screen {
		/// <summary>
		/// Settable here and fixed at 1080 by 1920 unless the host changes them; in Unity,
		/// Screen.width and Screen.height are read-only and report the real window or display size.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application {
		/// <summary>
		/// Always true here; in Unity, isPlaying is false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => false;
		// A desktop host: answers a local network; settable for the host. No network call.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	// Key/value store kept in memory and written to filePath by Save: one "type<TAB>key<TAB>value" a line.
	public static class PlayerPrefs {
		static Dictionary<string, object> data = new Dictionary<string, object> ();
		static string path;

		public static string filePath {
			get { return path; }
			set {
				path = value;
				data.Clear ();
				if (value == null || !File.Exists (value))
					return;
				foreach (var line in File.ReadAllLines (value)) {
					var p = line.Split ('\t');
					if (p.Length != 3)
						continue;
					string key = Unescape (p [1]), v = Unescape (p [2]);
					if (p [0] == "int")
						data [key] = int.Parse (v, CultureInfo.InvariantCulture);
					else if (p [0] == "float")
						data [key] = float.Parse (v, CultureInfo.InvariantCulture);
					else
						data [key] = v;
				}
			}
		}
		public static int GetInt (string key, int defaultValue = 0) => data.TryGetValue (key, out var v) && v is int i ? i : defaultValue;
		public static string GetString (string key, string defaultValue = "") => data.TryGetValue (key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt (string key, int value) { data [key] = value; }
		public static void SetString (string key, string value) { data [key] = value ?? ""; }
		public static void Save () {
			if (path == null)
				return;
			var keys = new List<string> (data.Keys);
			keys.Sort (StringComparer.Ordinal);
			var sb = new StringBuilder ();
			foreach (var k in keys) {
				object v = data [k];
				string type = v is int ? "int" : v is float ? "float" : "string";
				string text = v is float f ? f.ToString ("R", CultureInfo.InvariantCulture) : Convert.ToString (v, CultureInfo.InvariantCulture);
				sb.Append (type).Append ('\t').Append (Escape (k)).Append ('\t').Append (Escape (text)).Append ('\n');
			}
			File.WriteAllText (path, sb.ToString ());
		}
		internal static void Clear () { data.Clear (); }
		static string Escape (string s) => s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n").Replace ("\r", "\\r");
		static string Unescape (string s) {
			var sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				char c = s [i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s [++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append (c);
			}
			return sb.ToString ();
		}
	}

	public static class Gizmos {
		public static Color color { get; set; } = Color.white;
		/// <summary>
		/// The draw calls do nothing here; in Unity they draw into the Scene view, and into the
		/// Game view when gizmos are shown.
		/// </summary>
		public static void DrawCube (Vector3 center, Vector3 size) { }
		public static void DrawLine (Vector3 from, Vector3 to) { }
		public static void DrawSphere (Vector3 center, float radius) { }
		public static void DrawWireSphere (Vector3 center, float radius) { }
	}

	public sealed class RenderSettings : Object {
		public static Rendering.AmbientMode ambientMode { get; set; }
		public static Color ambientLight { get; set; }
	}

	public static class StaticBatchingUtility {
		/// <summary>
		/// Both overloads do nothing here; in Unity, Combine merges the static meshes under the
		/// root for static batching.
		/// </summary>
		public static void Combine (GameObject staticBatchRoot) { }
		public static void Combine (GameObject[] gos, GameObject staticBatchRoot) { }
	}
}

namespace UnityEngine.Rendering {
	public enum AmbientMode { Flat = 3 }
}

namespace UnityEngine.SceneManagement {
	// Only so that the game's `using UnityEngine.SceneManagement;` compiles: an empty namespace is not seen from another assembly.
	static class SceneManager { }
}
