/*
 * Drives the built scene from the command line. Parse turns arguments into options, Start builds
 * the scene, and Run or RunUntil call Frame until Time.time reaches a limit. Each Frame sets the
 * key and mouse state from the holds, fires due clicks once, steps the host, then reports. Watch
 * prints a value only when it differs from the last one printed under that name, and a position
 * line follows every half second of game time. All output goes through the print delegate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Play {

	/// <summary> The host's part: plays frames of the built scene with the user's timed input and prints what it can read of the game's state. </summary>
	public partial class Session {

		/// <summary>
		/// Held while from ≤ time &lt; to, as IsHeld tests.
		/// </summary>
		public class Hold {
			public string key;
			public float from, to;
		}

		public class Click {
			public string name;
			public float at;
			/// <summary>
			/// Set when the click fires, so each click happens once.
			/// </summary>
			internal bool done;
		}

		public ControlsMode controls = ControlsMode.Runner;
		public int level = 1;
		public float seconds = 20;
		public string saveFile;
		public List<Hold> holds = new List<Hold> ();
		public List<Click> clicks = new List<Click> ();
		/// <summary>
		/// Defaults to console output; can be replaced to capture the lines.
		/// </summary>
		public Action<string> print = Console.WriteLine;

		/// <summary>
		/// Game time of the next half-second position line; 0 makes the first frame print one.
		/// </summary>
		float nextReport;
		/// <summary>
		/// The last value printed for each watched name.
		/// </summary>
		readonly Dictionary<string, string> seen = new Dictionary<string, string> ();

		/// <summary>
		/// Key names accepted by --hold and --tap; "mouse" is accepted separately by Key.
		/// </summary>
		public static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
			{ "up", KeyCode.UpArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "z", KeyCode.Z }, { "x", KeyCode.X }
		};

		/// <summary> Builds the scene; the first frame runs Start. </summary>
		public void Start () {
			Scene.Build (this);
			// Restarting resets the report grid.
			nextReport = 0;
		}

		/// <summary> Plays until the game time reaches the end. </summary>
		public void Run () {
			// Run calls Start itself; RunUntil doesn't, so Start must come before it.
			Start ();
			while (Time.time < seconds)
				Frame ();
		}

		public void RunUntil (float time) {
			while (Time.time < time)
				Frame ();
		}

		public void Frame () {
			float now = Time.time;
			// Every key is written every frame, so a key outside all holds is released.
			foreach (KeyValuePair<string, KeyCode> key in keys)
				Input.SetKey (key.Value, IsHeld (key.Key, now));
			Input.SetMouseButton (0, IsHeld ("mouse", now));
			foreach (Click click in clicks) {
				// Clicks fire before Host.Frame, so their effect shows in this frame's report.
				if (!click.done && now >= click.at) {
					click.done = true;
					bool shown = Scene.Click (click.name);
					print (Stamp () + "click " + click.name + (shown ? "" : ": the button isn't shown, nothing happens"));
				}
			}
			Host.Frame ();
			Report ();
		}

		bool IsHeld (string key, float now) {
			// Overlapping holds are fine. For up:3.2-3.4, up is held at 3.2 and 3.3 but not at
			// 3.4.
			foreach (Hold hold in holds)
				if (hold.key == key && now >= hold.from && now < hold.to)
					return true;
			return false;
		}

		static string Stamp () {
			// Right-aligned in six characters with two decimals: 3.5 gives "  3.50 ".
			return string.Format (CultureInfo.InvariantCulture, "{0,6:0.00} ", Time.time);
		}

		void Report () {
			Player player = The.player;
			// No lines are reported until a player exists.
			if (!player)
				return;
			Watch ("mode", The.gameLogic.mode.ToString ());
			Watch ("game over", The.gameLogic.gameOverType.ToString ());
			Watch ("death", player.deathType.ToString ());
			Watch ("level", Var.currentLevel.ToString ());
			Watch ("pattern", The.gameLogic.currentPattern ? The.gameLogic.currentPattern.name : "none");
			Watch ("gems", Var.score.ToString ());
			Watch ("potions", Var.revivePotionCount.ToString ());
			Watch ("revive screen", The.gameUI.reviveScreen.gameObject.activeSelf ? "open " + The.gameUI.reviveScreen.type : "closed");
			Watch ("shop", The.gameUI.shopMenu.gameObject.activeSelf ? "open " + The.gameUI.shopMenu.currentPage : "closed");
			Watch ("wearing", player.headSkin.name + " " + player.torsoSkin.name + " " + player.legSkin.name + " " + player.weapon.name);
			// The slots line is watched only while the shop is open.
			if (The.gameUI.shopOpen) {
				string slots = "";
				foreach (ShopSlot slot in The.gameUI.shopMenu.skinSlots)
					if (slot)
						slots += " " + slot.name + (slot.wornGraphics.activeSelf ? "=worn" : slot.lockedGraphics.activeSelf ? "=locked" : "=unlocked");
				Watch ("slots", slots.Trim ());
			}
			string effects = "";
			foreach (GameEffect effect in The.gameUI.canvas.GetComponentsInChildren<GameEffect> ())
				effects += " " + effect.name;
			Watch ("ui effects", effects.Trim ());
			Watch ("door", The.finishDoor && The.finishDoor.anim.GetBool ("Open") ? "open" : "closed");
			Watch ("cutscene", The.gameLogic.cutscene.ToString ());
			Pieces (player);
			TrapLines (player);
			BuildingLines (player);
			// nextReport grows by 0.5 instead of being reset from the current time, so lines stay
			// on the half-second grid. At 1/60 s per frame, the frame at 0.5 prints and nextReport
			// becomes 1.0.
			if (Time.time + 0.0001f >= nextReport) {
				nextReport += 0.5f;
				print (Stamp () + string.Format (CultureInfo.InvariantCulture, "{0} x={1:0.00} y={2:0.00} state={3} v=({4:0.0},{5:0.0}) alive={6}",
					The.gameLogic.mode, player.transform.position.x, player.transform.position.y, player.state, player.velocity.x, player.velocity.y, player.alive));
			}
		}

		// Level pieces and what the player does with them.
		readonly HashSet<GameObject> steps = new HashSet<GameObject> ();
		void Pieces (Player p) {
			Watch ("ledge", p.state == Pawn.State.LedgeGrab && p.grabbedObject ? "grab " + p.grabbedObject.GetType ().Name + (p.grabbedObject is Ledge ? " " + p.ledgeType : "") + (p.halfLedge ? " (half-ledge)" : "") : p.climbingLedge ? (p.halfLedge ? "half-ledge climb" : "climb") : "-");
			Watch ("jump", p.jumpType.ToString ());
			Watch ("wall", p.wallBounce ? "bounce" : p.animator.GetBool ("WallStop") ? "stop" : "-");
			Watch ("camera", The.gameCamera.type.ToString ());
			Watch ("sword", p.weaponDrawn ? (p.animator.GetBool ("GroundSlash") ? "ground slash" : p.animator.GetBool ("Attack") || p.animator.GetBool ("RunningAttack") ? "slash" : "drawn") : "away");
			foreach (Enemy e in The.gameLogic.enemies)
				if (e)
					Watch ("enemy " + e.name, e.alive ? "alive" : "dead " + e.deathType);
			foreach (TilePiece t in The.gameLogic.tilePieces) {
				if (!t)
					continue;
				// The key is the type plus the rounded x, for example "Gate x=12"; two pieces of
				// one type at the same rounded x share a key.
				string key = t.GetType ().Name + " x=" + Mathf.RoundToInt (t.transform.position.x), value = null;
				// Types not matched here, and blocks without startMove, leave value null and
				// aren't watched.
				if (t is CrumblingPlatform c)
					value = !c.gameObject.activeSelf ? "crashed" : !c.boxCollider.enabled ? "falling" : c.crumbling ? "crumbling" : "whole";
				else if (t is SpikePlatform s)
					value = (s.spiked ? "spikes up" : "spikes down") + (s.activated ? "" : ", off");
				else if (t is PressurePlate pp)
					value = pp.pressed ? "pressed" : "up";
				else if (t is Gate g)
					value = g.open ? "open" : "closed";
				else if (t is Block b && b.startMove)
					value = b.moving ? "moving" : "waiting";
				else if (t is Slicer sl)
					value = sl.slicing ? "slicing" : "still";
				if (value != null)
					Watch (key, value);
			}
			// Host.objects is scanned only on report frames; the steps set keeps each footstep
			// effect ever found.
			if (Time.time + 0.0001f >= nextReport) {
				foreach (GameObject go in Host.objects)
					if (go.name.StartsWith ("footstepParticles"))
						steps.Add (go);
				Watch ("footsteps", steps.Count.ToString ());
			}
		}

		void Watch (string what, string value) {
			string old;
			// The first value for a name always prints.
			if (seen.TryGetValue (what, out old) && old == value)
				return;
			seen [what] = value;
			print (Stamp () + what + ": " + value);
		}

		/// <summary> Reads the options of the start command. </summary>
		public static Session Parse (string[] args) {
			Session session = new Session ();
			// Each option reads the next argument as its value, and the i++ at the end skips it; a
			// missing last value becomes "".
			for (int i = 0; i < args.Length; i++) {
				string value = i + 1 < args.Length ? args [i + 1] : "";
				switch (args [i]) {
				case "--controls":
					// Only "boy" selects Boy; any other value gives Runner.
					session.controls = value == "boy" ? ControlsMode.Boy : ControlsMode.Runner;
					break;
				case "--level":
					session.level = int.Parse (value);
					break;
				case "--seconds":
					session.seconds = Number (value);
					break;
				case "--save":
					session.saveFile = value;
					break;
				case "--hold": {
						// key:from-to, e.g. up:3.2-3.4
						string[] parts = value.Split (':', '-');
						session.holds.Add (new Hold { key = Key (parts [0]), from = Number (parts [1]), to = Number (parts [2]) });
						break;
					}
				case "--tap": {
						// key@time: held for a tenth of a second
						string[] parts = value.Split ('@');
						// "up@5" holds up from 5 to 5.1.
						session.holds.Add (new Hold { key = Key (parts [0]), from = Number (parts [1]), to = Number (parts [1]) + 0.1f });
						break;
					}
				case "--click": {
						string[] parts = value.Split ('@');
						// Click names are checked at parse time, so an unknown one fails before
						// the run starts.
						if (!Scene.HasButton (parts [0]))
							throw new ArgumentException ("unknown click " + parts [0]);
						session.clicks.Add (new Click { name = parts [0], at = Number (parts [1]) });
						break;
					}
				default:
					throw new ArgumentException ("unknown option " + args [i]);
				}
				i++;
			}
			return session;
		}

		static string Key (string key) {
			// Throws for any name outside keys other than "mouse".
			if (key != "mouse" && !keys.ContainsKey (key))
				throw new ArgumentException ("unknown key " + key);
			return key;
		}

		static float Number (string text) {
			// The invariant culture makes "3.2" parse the same in every locale.
			return float.Parse (text, CultureInfo.InvariantCulture);
		}
	}
}
