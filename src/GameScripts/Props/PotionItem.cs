using UnityEngine;

/// <summary> Revive potion lying in a pattern (Pattern.TryRevivePotion enables it); the player picks it up by passing by. </summary>
public class PotionItem : MonoBehaviour {

	public float pickupDistance = 1.5f;

	void Update () {
		if (!The.player || !The.player.alive)
			return;
		if (Vector3.Distance (The.player.GetWorldCenter (), transform.position) < pickupDistance) {
			Var.revivePotionCount++;
			Var.Save ();
			gameObject.SetActive (false);
		}
	}
}
