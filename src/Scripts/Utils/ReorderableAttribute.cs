using UnityEngine;

/// <summary> Shows an array as a reorderable list in the inspector. </summary>
public class ReorderableAttribute : PropertyAttribute {
}
