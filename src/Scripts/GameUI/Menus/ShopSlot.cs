/*
 * Handles one shop cell for a SkinElement. Setup stores the element and its icon. Refresh shows
 * the locked and worn overlays by checking Var's unlock lists and the pieces the player is
 * wearing. Select either asks for gems by ad, plays a locked click, or equips the element through
 * the shop menu. The slot's own type field picks which list and which worn piece are checked, not
 * the element's type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopSlot : MonoBehaviour {

	public Image icon;
	public GameObject lockedGraphics;
	public GameObject wornGraphics;
	public Animator anim;

	internal SkinElement skinElement;
	internal int tier;
	internal SkinElement.Type type;

	public void Setup (SkinElement element) {
		skinElement = element;
		if (!element)
			return;
		name = element.name;
		// Only real skin elements set the icon. Other general types keep the sprite already on the
		// Image.
		if (element.generalType == SkinElement.GeneralType.SkinElement)
			icon.sprite = element.icon;
	}

	public void Refresh () {
		// Overlays on non-skin slots are left unchanged.
		if (!IsSkin ())
			return;
		lockedGraphics.SetActive (!IsUnlocked ());
		wornGraphics.SetActive (IsWorn ());
	}

	public void Unlock () {
		anim.SetTrigger ("Unlock");
		Refresh ();
	}

	public void Select () {
		if (!skinElement)
			return;
		if (skinElement.generalType == SkinElement.GeneralType.GetGems) {
			The.gameUI.shopMenu.GetGemsForAdButton ();
		} else if (!IsSkin () || !IsUnlocked ()) {
			Audio.PlayClip (The.sounds.shopLockedClick, 1.0f);
		} else {
			The.gameUI.shopMenu.EquipElement (skinElement.name, true);
		}
	}

	bool IsSkin () {
		return skinElement && skinElement.generalType == SkinElement.GeneralType.SkinElement;
	}

	bool IsUnlocked () {
		List<string> unlocked = null;
		switch (type) {
		case SkinElement.Type.Legs:
			unlocked = Var.unlockedLegSkins;
			break;
		case SkinElement.Type.Torso:
			unlocked = Var.unlockedTorsoSkins;
			break;
		case SkinElement.Type.Head:
			unlocked = Var.unlockedHeadSkins;
			break;
		case SkinElement.Type.Weapon:
			unlocked = Var.unlockedWeapons;
			break;
		}
		// alwaysUnlocked takes precedence over the saved lists.
		return skinElement.alwaysUnlocked || (unlocked != null && unlocked.Contains (skinElement.name));
	}

	bool IsWorn () {
		SkinElement worn = null;
		switch (type) {
		case SkinElement.Type.Legs:
			worn = The.player.legSkin;
			break;
		case SkinElement.Type.Torso:
			worn = The.player.torsoSkin;
			break;
		case SkinElement.Type.Head:
			worn = The.player.headSkin;
			break;
		case SkinElement.Type.Weapon:
			worn = The.player.weapon;
			break;
		}
		// Compares by name, not by reference, so an instantiated piece matches its shop entry
		// whenever their names are equal.
		return worn && worn.name == skinElement.name;
	}
}
