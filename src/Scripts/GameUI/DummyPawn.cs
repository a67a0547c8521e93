/*
 * Dresses a copy of the player for display. Each of the player's body skins is instantiated under
 * the animator and bound to the bones of its base renderer, and that base renderer is hidden. The
 * weapon, whether it is drawn, and the animation speed are copied as well.
 */
using UnityEngine;

public class DummyPawn : PawnBase {

	public void Setup (Player player, float animationSpeed) {
		headSkin = Dress (player.headSkin, baseHeadRenderer);
		torsoSkin = Dress (player.torsoSkin, baseTorsoRenderer);
		legSkin = Dress (player.legSkin, baseLegsRenderer);
		SetWeapon (player.weapon);
		if (player.weaponDrawn)
			DrawWeapon (false);
		animator.speed = animationSpeed;
	}

	BodySkin Dress (BodySkin playerSkin, SkinnedMeshRenderer baseRenderer) {
		BodySkin newSkin = Instantiate (playerSkin, animator.transform.position, animator.transform.rotation);
		newSkin.transform.SetParent (animator.transform);
		newSkin.transform.localScale = Vector3.one;
		// Copies the source name so it does not carry the "(Clone)" suffix that Instantiate adds.
		newSkin.gameObject.name = playerSkin.name;
		newSkin.Setup (baseRenderer);
		baseRenderer.gameObject.SetActive (false);
		return newSkin;
	}
}
