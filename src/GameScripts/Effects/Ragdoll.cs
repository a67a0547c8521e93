using System.Collections.Generic;
using UnityEngine;

/// <summary> Physical copy of a dead pawn's body. </summary>
public class Ragdoll : MonoBehaviour {

	internal Rigidbody[] rigidbodies;

	void Awake () {
		rigidbodies = GetComponentsInChildren<Rigidbody> ();
	}

	/// <summary> Takes over the pawn's pose: every bone goes where the pawn's bone of the same name is. </summary>
	public void Setup (Pawn pawn) {
		Dictionary<string, Transform> pose = new Dictionary<string, Transform> ();
		foreach (Transform bone in pawn.animator.GetComponentsInChildren<Transform> ())
			pose [bone.name] = bone;
		foreach (Transform bone in GetComponentsInChildren<Transform> ()) {
			Transform pawnBone;
			if (bone != transform && pose.TryGetValue (bone.name, out pawnBone)) {
				bone.position = pawnBone.position;
				bone.rotation = pawnBone.rotation;
			}
		}
	}

	public void SetForce (Vector3 velocity, Vector3 angularVelocity) {
		foreach (Rigidbody body in rigidbodies) {
			body.velocity = velocity;
			body.angularVelocity = angularVelocity;
		}
	}
}
