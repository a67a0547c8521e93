// Stand-in for the Unity engine (Canvas, EventSystems and the uGUI package: data holders, no UI raycasts); not Unity's code.
using System.Collections.Generic;

namespace UnityEngine {

	public class Canvas : Behaviour {
		public float scaleFactor { get; set; } = 1;
	}

	public class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1;
		public bool interactable { get; set; } = true;
	}
}

namespace UnityEngine.EventSystems {

	// Nothing is ever under a pointer here: no UI raycaster.
	public class EventSystem : MonoBehaviour {
		public static EventSystem current { get; set; }
		internal override void OnHostEnable () { current = this; }
	}

	public class PointerEventData {
		public List<GameObject> hovered = new List<GameObject> ();
		public PointerEventData (EventSystem eventSystem) { }
		public int pointerId { get; set; }
	}

}

namespace UnityEngine.UI {

	public abstract class Graphic : MonoBehaviour {
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Selectable : MonoBehaviour {
		public bool interactable { get; set; } = true;
		public Animator animator => GetComponent<Animator> ();
	}

	public class Button : Selectable { }

	public class ScrollRect : MonoBehaviour {
		public float horizontalNormalizedPosition { get; set; }
		public Vector2 velocity { get; set; }
	}
}
