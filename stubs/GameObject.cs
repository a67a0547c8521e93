// Stand-in for the Unity engine (GameObject, Component, Behaviour, MonoBehaviour, Transform); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> components = new List<Component> ();
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal bool prefab, live;
		bool active = true;
		/// <summary>
		/// Any string is accepted here; Unity throws when the tag is not defined in the tag
		/// manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject (string name) : this (name, false, typeof (Transform)) {
			live = true;
		}
		internal GameObject (string name, bool prefab, Type transformType) {
			m_name = name;
			this.prefab = prefab;
			m_transform = (Transform) Host.Attach (this, transformType);
			Host.gameObjects.Add (this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy {
			get {
				var p = m_transform.m_parent;
				return active && (ReferenceEquals (p, null) || p.go.activeInHierarchy);
			}
		}
		internal bool IsAsset () {
			for (var t = m_transform; !ReferenceEquals (t, null); t = t.m_parent)
				if (t.go.prefab)
					return true;
			return false;
		}
		public void SetActive (bool value) {
			if (active == value)
				return;
			active = value;
			Host.Refresh (this);
		}

		public T AddComponent<T> () where T : Component {
			if (typeof (T) == typeof (RectTransform))
				return (T) (Component) (m_transform as RectTransform ?? ToRectTransform ());
			var c = (T) Host.Attach (this, typeof (T));
			if (live)
				Host.Enable (c);
			return c;
		}

		// As in Unity, a RectTransform takes the Transform's place.
		RectTransform ToRectTransform () {
			Transform old = m_transform;
			var r = new RectTransform { go = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			r.m_parent = old.m_parent;
			if (!ReferenceEquals (r.m_parent, null))
				r.m_parent.children [r.m_parent.children.IndexOf (old)] = r;
			r.children = old.children;
			foreach (var c in r.children)
				c.m_parent = r;
			components [0] = m_transform = r;
			old.destroyed = true;
			return r;
		}

		public T GetComponent<T> () {
			foreach (var c in components)
				if (c is T t)
					return t;
			return default (T);
		}
		public T[] GetComponents<T> () {
			var list = new List<T> ();
			foreach (var c in components)
				if (c is T t)
					list.Add (t);
			return list.ToArray ();
		}
		public T GetComponentInChildren<T> (bool includeInactive = false) {
			var list = GetComponentsInChildren<T> (includeInactive);
			return list.Length > 0 ? list [0] : default (T);
		}
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			var list = new List<T> ();
			if (includeInactive || activeInHierarchy)
				Collect (list, includeInactive);
			return list.ToArray ();
		}
		void Collect<T> (List<T> list, bool includeInactive) {
			foreach (var c in components)
				if (c is T t)
					list.Add (t);
			foreach (var child in m_transform.children)
				if (includeInactive || child.go.active)
					child.go.Collect (list, includeInactive);
		}
		/// <summary>
		/// Walks inactive parents too; Unity's default GetComponentInParent skips inactive
		/// GameObjects.
		/// </summary>
		public T GetComponentInParent<T> () {
			for (var t = m_transform; !ReferenceEquals (t, null); t = t.m_parent) {
				var c = t.go.GetComponent<T> ();
				if (c != null)
					return c;
			}
			return default (T);
		}

	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.m_transform;
		public T GetComponent<T> () => go.GetComponent<T> ();
		public T[] GetComponents<T> () => go.GetComponents<T> ();
		public T GetComponentInChildren<T> (bool includeInactive = false) => go.GetComponentInChildren<T> (includeInactive);
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) => go.GetComponentsInChildren<T> (includeInactive);
		public T GetComponentInParent<T> () => go.GetComponentInParent<T> ();
		internal virtual void OnHostEnable () { }
		internal virtual void OnHostDisable () { }
	}

	public class Behaviour : Component {
		bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (go.live) {
					if (value)
						Host.Enable (this);
					else
						Host.Disable (this, false);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, on, started;

		public Coroutine StartCoroutine (IEnumerator routine) => Host.StartCoroutine (this, routine);
		public void StopCoroutine (Coroutine routine) {
			if (routine != null)
				Host.StopCoroutines (this, routine, null);
		}
	}

	public class Transform : Component, IEnumerable {
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> children = new List<Transform> ();

		bool HasParent => !ReferenceEquals (m_parent, null);
		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value.normalized; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 position {
			get { return HasParent ? m_parent.TransformPoint (m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = HasParent ? m_parent.InverseTransformPoint (value) : value; }
		}
		public Quaternion rotation {
			get { return HasParent ? m_parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { localRotation = HasParent ? Quaternion.Inverse (m_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 lossyScale => HasParent ? Vector3.Scale (m_parent.lossyScale, m_LocalScale) : m_LocalScale;

		static Vector3 Divide (Vector3 v, Vector3 s) => new Vector3 (s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		public Vector3 TransformPoint (Vector3 p) {
			Vector3 r = m_LocalPosition + m_LocalRotation * Vector3.Scale (m_LocalScale, p);
			return HasParent ? m_parent.TransformPoint (r) : r;
		}
		public Vector3 InverseTransformPoint (Vector3 p) {
			if (HasParent)
				p = m_parent.InverseTransformPoint (p);
			return Divide (Quaternion.Inverse (m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
		}

		public Transform parent => m_parent;
		public void SetParent (Transform parent) { SetParent (parent, true); }
		public void SetParent (Transform parent, bool worldPositionStays) {
			if (ReferenceEquals (parent, null) || parent.destroyed)
				parent = null;
			if (parent != null && parent.IsChildOf (this))
				return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if (HasParent)
				m_parent.children.Remove (this);
			m_parent = parent;
			if (parent != null)
				parent.children.Add (this);
			if (worldPositionStays) {
				position = p;
				rotation = r;
				m_LocalScale = parent != null ? Divide (s, parent.lossyScale) : s;
			}
			Host.Refresh (go);
		}
		public bool IsChildOf (Transform parent) {
			for (var t = this; !ReferenceEquals (t, null); t = t.m_parent)
				if (ReferenceEquals (t, parent))
					return true;
			return false;
		}
		public IEnumerator GetEnumerator () {
			for (int i = 0; i < children.Count; i++)
				yield return children [i];
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition {
			// The local position's x and y here; in Unity, anchoredPosition is the pivot's offset
			// from the anchor reference point, so it matches localPosition only when the anchors
			// meet at the parent's pivot.
			get { return localPosition; }
			set { localPosition = new Vector3 (value.x, value.y, localPosition.z); }
		}
	}
}
