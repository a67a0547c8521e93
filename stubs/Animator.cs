// Stand-in for the Unity engine (Animator: parameters, current state and animation events as data; no animation); not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Animator : Behaviour {
		[Serializable]
		class AnimationEvent {
			public string key, method;
			public float delay, repeat;
		}
		// kind: 0 trigger, 1 bool, 2 state.
		class Pending {
			public AnimationEvent ev;
			public int kind, frame;
			public float time, due;
		}

		Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		Dictionary<string, float> floats = new Dictionary<string, float> ();
		Dictionary<string, bool> triggers = new Dictionary<string, bool> ();
		List<AnimationEvent> events = new List<AnimationEvent> ();
		[NonSerialized] List<Pending> pending = new List<Pending> ();

		public float speed { get; set; } = 1;
		public string currentState { get; private set; } = "";

		public void SetBool (string name, bool value) {
			bool was = GetBool (name);
			bools [name] = value;
			if (value && !was)
				Fire (name, 1);
		}
		public bool GetBool (string name) => bools.TryGetValue (name, out var b) ? b : triggers.ContainsKey (name);
		public void SetFloat (string name, float value) { floats [name] = value; }
		public float GetFloat (string name) => floats.TryGetValue (name, out var f) ? f : 0;
		// With no state machine to take them, triggers stay set until reset, as an unused trigger does in Unity.
		public void SetTrigger (string name) {
			triggers [name] = true;
			Fire (name, 0);
		}
		public void Play (string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
			if (stateName != currentState || !float.IsNegativeInfinity (normalizedTime))
				EnterState (stateName);
		}
		public void CrossFade (string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) {
			if (stateName != currentState || !float.IsNegativeInfinity (normalizedTimeOffset))
				EnterState (stateName);
		}
		void EnterState (string stateName) {
			currentState = stateName;
			Fire (stateName, 2);
		}
		public void Rebind () {
			bools.Clear ();
			floats.Clear ();
			triggers.Clear ();
		}

		// Host side: when key fires (SetTrigger (key), SetBool (key, true) from false, Play/CrossFade into state key),
		// after delay seconds of animation time call method on the object's MonoBehaviours; with repeat > 0 again every
		// repeat seconds while the bool is still true / the state still current.
		public void AddEvent (string key, string method, float delay = 0f, float repeat = 0f) {
			events.Add (new AnimationEvent { key = key, method = method, delay = delay, repeat = repeat });
		}

		void Fire (string key, int kind) {
			if (!go.live)
				return;
			foreach (var ev in events)
				if (ev.key == key) {
					pending.RemoveAll (p => p.ev == ev);
					pending.Add (new Pending { ev = ev, kind = kind, due = ev.delay, frame = Host.frameCount });
				}
		}
		bool IsOn (Pending p) => p.kind == 1 ? GetBool (p.ev.key) : p.kind != 2 || currentState == p.ev.key;

		internal void Tick (float dt) {
			foreach (var p in pending.ToArray ()) {
				if (!pending.Contains (p))
					continue;
				if (p.frame != Host.frameCount)
					p.time += dt * speed;
				if (p.time < p.due)
					continue;
				if (!IsOn (p)) {
					pending.Remove (p);
					continue;
				}
				if (p.ev.repeat > 0 && p.kind != 0)
					p.due += p.ev.repeat;
				else
					pending.Remove (p);
				Host.SendMessage (go, p.ev.method);
				if (!go.live || destroyed)
					break;
			}
		}
		// As in Unity, an animator that is switched off starts again from its defaults.
		internal override void OnHostDisable () {
			pending.Clear ();
			Rebind ();
			currentState = "";
		}
	}
}
