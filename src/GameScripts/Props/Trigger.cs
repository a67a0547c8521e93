/*
 * Tags a trigger volume with a type and draws it in the editor as a cube colored by type; Generic
 * and CameraXLock both show yellow.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {

	public Type type;
	public enum Type { Generic, Pitfall, Finish, CameraXLock }

	public bool resetCameraOnExit = true;
	public Vector3 cameraOffset;


	private void OnDrawGizmos () {

		Color col = Color.yellow;
		switch (type) {
		case Type.Generic:
			break;
		case Type.Pitfall:
			col = Color.red;
			break;
		case Type.Finish:
			col = Color.blue;
			break;
		case Type.CameraXLock:
			col = Color.yellow;
			break;
		}
		
		Gizmos.color = col;
		Gizmos.DrawCube (transform.position, transform.lossyScale);
	}
}
