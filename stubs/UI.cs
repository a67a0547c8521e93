// Stand-in for the Unity engine (Canvas, UnityEvent, EventSystems and the uGUI package: data holders, no UI raycasts); not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

	public class Canvas : Behaviour {
		public float scaleFactor { get; set; } = 1;
	}

	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction ();

	[Serializable]
	public class UnityEvent {
		List<UnityAction> calls = new List<UnityAction> ();
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void RemoveListener (UnityAction call) { calls.Remove (call); }
		public void RemoveAllListeners () { calls.Clear (); }
		public void Invoke () {
			foreach (var c in calls.ToArray ())
				c ();
		}
	}
}

namespace UnityEngine.EventSystems {

	public class UIBehaviour : MonoBehaviour {
		public bool IsActive () => isActiveAndEnabled;
	}

	// Nothing is ever under a pointer here: no UI raycaster.
	public class EventSystem : UIBehaviour {
		public static EventSystem current { get; set; }
		public bool IsPointerOverGameObject () => false;
		public bool IsPointerOverGameObject (int pointerId) => false;
		internal override void OnHostEnable () { current = this; }
	}

	public class BaseEventData {
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public List<GameObject> hovered = new List<GameObject> ();
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
	}

}

namespace UnityEngine.UI {

	public abstract class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Text : MaskableGraphic {
		public string text { get; set; } = "";
	}

	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
		public Animator animator => GetComponent<Animator> ();
	}

	// The host presses a button with onClick.Invoke ().
	public class Button : Selectable {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent ();
	}

	public class ScrollRect : UIBehaviour {
		public RectTransform content { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }
	}
}
