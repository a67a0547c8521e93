using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary> Gives the pointer data (what is hovered) of any touch or the mouse (-1). </summary>
public class ExtendedStandaloneInputModule : MonoBehaviour {

	static Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData> ();

	public static PointerEventData GetPointerEventData (int pointerId) {
		PointerEventData data;
		if (!pointers.TryGetValue (pointerId, out data)) {
			data = new PointerEventData (EventSystem.current);
			data.pointerId = pointerId;
			pointers [pointerId] = data;
		}
		return data;
	}
}
