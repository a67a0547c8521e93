using UnityEngine;

/// <summary> A guard in a pattern; the player's sword kills it (Player.AttackSequence). </summary>
public class Enemy : Pawn {

	public override void Death (DeathType type, Transform deathTrans, bool onlyIfAlive = false, Pawn killerPawn = null) {
		if ((!alive && onlyIfAlive) || deathType == type)
			return;
		base.Death (type, deathTrans, onlyIfAlive, killerPawn);

		if (type == DeathType.Fight) {
			EnableRagdoll (0f);
			if (ragdoll) {
				float away = Mathf.Sign (transform.position.x - The.player.transform.position.x);
				ragdoll.SetForce (new Vector3 (8 * away, 10, 0), new Vector3 (0, 20, 0));
			}
			Audio.PlayClip (The.sounds.pawnSlashed, volume);
		}
	}
}
