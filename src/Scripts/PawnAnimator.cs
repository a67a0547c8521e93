/*
 * Spawns a footstep sound and particles under the left or right foot bone, at the owner's height,
 * and only while the owner can walk.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PawnAnimator : MonoBehaviour
{
	public PawnBase owner;
	
	private void GenerateFootstep(Vector3 pos)
	{
		if (!owner || !owner.grounded || !owner.alive || owner.locked || owner.isKinematic) return;
		
		// Play sound
		var sound = Audio.PlayClipAt(The.sounds.footsteps, pos, owner.volume);
		if (sound && sound.source)
		{
			sound.source.minDistance = 20;
			sound.source.maxDistance = 60;
		}
		
		// Create particles
		Instantiate(The.prefabs.footstepParticles, pos, Quaternion.identity);
	}
	
	private void FootstepAtTransform(Transform trans)
	{
		var pos = owner.transform.position;
		if (trans != null) pos = trans.position;
		// Uses the owner's position when the bone is missing, and always takes the height from the
		// owner rather than from the foot.
		pos.y = owner.transform.position.y;
		GenerateFootstep(pos);
	}
	
	public void LeftFootstep()
	{
		FootstepAtTransform(owner.bones.footL);
	}
	
	public void RightFootstep()
	{
		FootstepAtTransform(owner.bones.footR);
	}
	
	private void Reset()
	{
		// Looks for a Pawn on this object or its parents to fill in the owner.
		owner = transform.GetComponentInParent<Pawn>();
	}
}
