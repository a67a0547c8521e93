/*
 * A shop page tab: selecting it switches the shop to this tab's page unless that page is already
 * shown, and the shop toggles its active and inactive graphics.
 */
using UnityEngine;

public class ShopPageButton : MonoBehaviour {

	public SkinElement.Type type;
	public GameObject activeGraphics;
	public GameObject inactiveGraphics;

	public void Select () {
		if (The.gameUI.shopMenu.currentPage == type)
			return;
		Audio.PlayClip (The.resources.sounds.shopTabClick, 1.0f);
		The.gameUI.shopMenu.SetPage (type, false);
	}

	public void SetActive () {
		activeGraphics.SetActive (true);
		inactiveGraphics.SetActive (false);
	}

	public void SetInactive () {
		activeGraphics.SetActive (false);
		inactiveGraphics.SetActive (true);
	}
}
