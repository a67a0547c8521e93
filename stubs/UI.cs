// Stand-in for the Unity engine (Canvas, UnityEvent, EventSystems and the uGUI package: data holders, no UI raycasts); not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

	public class Canvas : Behaviour {
		public float scaleFactor { get; set; } = 1;
		public int sortingOrder { get; set; }
	}

	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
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

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag (PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag (PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour {
		public bool IsActive () => isActiveAndEnabled;
	}

	// Nothing is ever under a pointer here: no UI raycaster.
	public class EventSystem : UIBehaviour {
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject (GameObject selected) { currentSelectedGameObject = selected; }
		public bool IsPointerOverGameObject () => false;
		public bool IsPointerOverGameObject (int pointerId) => false;
		internal override void OnHostEnable () { current = this; }
	}

	public class BaseEventData {
		public BaseEventData (EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use () { used = true; }
	}

	public class PointerEventData : BaseEventData {
		public List<GameObject> hovered = new List<GameObject> ();
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
	}

	public abstract class BaseInputModule : UIBehaviour { }

	public abstract class PointerInputModule : BaseInputModule {
		public const int kMouseLeftId = -1;
		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData> ();
		protected bool GetPointerData (int id, out PointerEventData data, bool create) {
			if (m_PointerData.TryGetValue (id, out data) || !create)
				return false;
			data = new PointerEventData (EventSystem.current) { pointerId = id };
			m_PointerData [id] = data;
			return true;
		}
	}

	public class StandaloneInputModule : PointerInputModule { }
}

namespace UnityEngine.UI {

	public abstract class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Text : MaskableGraphic {
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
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
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }
		public void StopMovement () { velocity = Vector2.zero; }
	}
}
