using UnityEngine;

public static class TouchControls {

	/// <summary> True when the mouse or a touch is over a UI element, so it is no game input. </summary>
	public static bool IsPointerBlocked () {
		if (ExtendedStandaloneInputModule.GetPointerEventData (-1).hovered.Count > 0)
			return true;
		foreach (Touch touch in Input.touches)
			if (ExtendedStandaloneInputModule.GetPointerEventData (touch.fingerId).hovered.Count > 0)
				return true;
		return false;
	}
}
