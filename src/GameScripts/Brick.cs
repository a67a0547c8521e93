using Rennotra.Stuff;
using UnityEngine;

/// <summary> A generated corner brick, kept so that neighbouring blocks can merge their corners. </summary>
public class Brick {

	public Transform transform;
	public MeshFilter meshFilter;
	public BrickType type;

	public Brick (Transform transform, MeshFilter meshFilter, BrickType type) {
		this.transform = transform;
		this.meshFilter = meshFilter;
		this.type = type;
	}

	public void SwitchType (BrickType newType) {
		type = newType;
		meshFilter.sharedMesh = Environment.GetBrickMesh (newType);
	}
}
