/*
 * Builds and drives the skin shop for one body-part page at a time. A hard Refresh creates one
 * horizontally placed panel per skin tier from game logic, fills each panel with a slot per
 * element, and adds tier indicator icons when there is more than one tier. LateUpdate maps the
 * scroll position to the current tier and eases the view onto it once the user lets go. SetPage
 * rebuilds everything, while SetTier only updates state. The random button spends score on a
 * random locked element of the current tier and page, writes it to the unlock lists in Var, saves,
 * and equips it after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using Rennotra.Math;

public class ShopMenu : MenuScreen {

	[Header ("Shop")]
	public SkinElement.Type currentPage;
	/// <summary>
	/// Index into both `The.gameLogic.skinTiers` and `tiers`. The two stay parallel because a hard
	/// refresh adds one panel per skin tier, in order.
	/// </summary>
	internal int currentTierId;
	public ScrollRect tierScrollRect;
	internal List<RectTransform> tiers = new List<RectTransform> ();
	internal ShopSlot activeAdSlot;
	public ShopSlot skinElementTemplate;
	public ShopSlot emptySlotTemplate;
	public ShopSlot adSlotTemplate;

	public ShopTierIcon tierIconTemplate;
	internal List<ShopTierIcon> tierIcons = new List<ShopTierIcon> ();
	public RectTransform tierHolder;
	public RectTransform tierIconHolder;
	public RectTransform tierTemplate;
	/// <summary>
	/// Horizontal spacing between tier panels, added to the template width to give the step between
	/// panels.
	/// </summary>
	public float tierGap = 5f;

	internal List<ShopSlot> skinSlots = new List<ShopSlot> ();

	[Header ("Effects")]
	public GameEffect notEnoughGemsEffect;
	public GameEffect cantAdEffect;

	[Header ("Random button")]
	public Button randomButton;
	public Animator randomButtonAnimator;
	public Text randomButtonPriceText;

	[Header ("Get Gems button")]
	public Button getGemsButton;
	public Transform gemSpawnerBox;
	public Text getGemsAmountText;

	internal bool canBuyAnySkin;
	internal SkinElement.Type defaultPage = SkinElement.Type.Head;
	internal int defaultTier;

	[Header ("Icon sprites")]
	public Sprite legsIcon;
	public Sprite torsoIcon;
	public Sprite headIcon;
	public Sprite weaponIcon;

	public ShopPageButton[] pageButtons;

	void LateUpdate () {
		if (tiers.Count > 1) {
			// The normalized scroll position in the range 0–1 is mapped to the nearest tier. With
			// 4 tiers, 0.4 × 3 = 1.2 rounds to tier 1. The Count > 1 guard avoids dividing by
			// zero.
			float horizontalValue = Mathf.Clamp01 (tierScrollRect.horizontalNormalizedPosition);
			SetTier (Mathf.RoundToInt (horizontalValue * (tiers.Count - 1)));
			// Snapping happens only when the scroll is slow and no press is held. The speed
			// threshold is scaled by the canvas factor. Lerping at 7·dt eases toward the tier's
			// position, for example 1/3 ≈ 0.333 for tier 1 of 4.
			if (Mathf.Abs (tierScrollRect.velocity.x) < 20 * The.gameUI.canvas.scaleFactor
			    && !Input.GetMouseButton (0)) {
				tierScrollRect.horizontalNormalizedPosition =
					Mathf.Lerp (tierScrollRect.horizontalNormalizedPosition,
				                   (float)currentTierId / (tiers.Count - 1),
				                   7f * Time.deltaTime);
			}
		}
	}

	public override void Open (bool useAnimation = true, bool setPreviousMenu = true) {
		base.Open (useAnimation, setPreviousMenu);
		// Templates are hidden so that only their clones appear in the shop.
		skinElementTemplate.gameObject.SetActive (false);
		emptySlotTemplate.gameObject.SetActive (false);
		adSlotTemplate.gameObject.SetActive (false);
		notEnoughGemsEffect.gameObject.SetActive (false);
		cantAdEffect.gameObject.SetActive (false);
		tierIconTemplate.gameObject.SetActive (false);
		tierTemplate.gameObject.SetActive (false);
		SetTier (defaultTier);
		// Passing force makes the page rebuild even when it has not changed since the last
		// opening.
		SetPage (defaultPage, true);
		// The view starts at the first panel; LateUpdate then derives the tier from this position.
		tierScrollRect.horizontalNormalizedPosition = 0;

		// Requests a rewarded ad in advance so the get-gems button can show one.
		if (!Heyzap.HZIncentivizedAd.IsAvailable ())
			Heyzap.HZIncentivizedAd.Fetch ();
	}

	public void SetPage (SkinElement.Type targetPage, bool force) {
		if (currentPage == targetPage && !force)
			return;
		currentPage = targetPage;
		Refresh (true);
	}

	/// <summary>
	/// A tier change only needs a soft refresh, because every tier panel is already built.
	/// </summary>
	public void SetTier (int targetTierId) {
		if (currentTierId == targetTierId)
			return;
		currentTierId = targetTierId;
		Refresh (false);
	}

	/// <summary>
	/// A hard refresh destroys and rebuilds all panels, slots and icons for the current page. Both
	/// hard and soft refreshes then update the tab states, the slots, the random-button state and
	/// price, and the tier highlight.
	/// </summary>
	public void Refresh (bool hardRefresh) {
		if (hardRefresh) {
			Clear ();
			// The width is zeroed and grown by one step per tier; AdjustTierSize corrects it
			// afterwards.
			tierHolder.sizeDelta = new Vector2 (0, tierHolder.sizeDelta.y);
			for (int i = 0; i < The.gameLogic.skinTiers.Count; i++) {
				SkinTier tier = The.gameLogic.skinTiers [i];
				SkinElement[] elements = null;
				switch (currentPage) {
				case SkinElement.Type.Legs:
					elements = tier.legs;
					break;
				case SkinElement.Type.Torso:
					elements = tier.torsos;
					break;
				case SkinElement.Type.Head:
					elements = tier.heads;
					break;
				case SkinElement.Type.Weapon:
					elements = tier.weapons;
					break;
				}
				RectTransform newTier = Instantiate (tierTemplate, tierHolder.position, tierHolder.rotation);
				// The step is the panel width plus the gap. For example, 300 + 5 places panels at
				// x = 0, 305 and 610.
				float gap = newTier.sizeDelta.x + tierGap;
				newTier.transform.SetParent (tierHolder);
				newTier.transform.localScale = Vector3.one;
				newTier.anchoredPosition = new Vector2 (i * gap, 0);
				newTier.gameObject.SetActive (true);
				tiers.Add (newTier);
				tierHolder.sizeDelta += new Vector2 (gap, 0);

				foreach (SkinElement e in elements) {
					ShopSlot template = null;
					// Null entries and the None and Special types get empty slots, GetGems gets an
					// ad slot, and only true skin elements get a skin slot.
					if (e == null) {
						template = emptySlotTemplate;
					} else {
						switch (e.generalType) {
						case SkinElement.GeneralType.None:
							template = emptySlotTemplate;
							break;
						case SkinElement.GeneralType.SkinElement:
							template = skinElementTemplate;
							break;
						case SkinElement.GeneralType.GetGems:
							template = adSlotTemplate;
							break;
						case SkinElement.GeneralType.Special:
							template = emptySlotTemplate;
							break;
						}
					}
					ShopSlot newSlot = Instantiate (template, newTier.position, newTier.rotation);
					newSlot.transform.SetParent (newTier);
					newSlot.transform.localScale = Vector3.one;
					newSlot.gameObject.SetActive (true);
					// The slot is given its tier and page before Setup.
					newSlot.tier = i;
					newSlot.type = currentPage;
					newSlot.Setup (e);
					skinSlots.Add (newSlot);
				}
			}
			// Icons appear only when there are several tiers: one per tier, with the current
			// tier's fill shown.
			if (tiers.Count > 1) {
				for (int i = 0; i < tiers.Count; i++) {
					ShopTierIcon newIcon = Instantiate (tierIconTemplate, tierIconHolder.position, tierIconHolder.rotation);
					newIcon.transform.SetParent (tierIconHolder);
					newIcon.transform.localScale = Vector3.one;
					newIcon.gameObject.SetActive (true);
					newIcon.fill.gameObject.SetActive (currentTierId == i);
					tierIcons.Add (newIcon);
				}
			}

			// The width becomes count × step − gap, which drops the trailing gap. Three tiers at
			// 305 give 910.
			AdjustTierSize ();
		}

		foreach (ShopPageButton b in pageButtons) {
			if (currentPage == b.type)
				b.SetActive ();
			else
				b.SetInactive ();
		}

		foreach (ShopSlot slot in skinSlots)
			slot.Refresh ();

		// All elements count as unlocked only if every purchasable element in the current tier is
		// owned or always unlocked. Other entries are skipped, and a null list counts as not all
		// unlocked.
		bool allUnlocked = true;
		SkinElement[] elementCurrentPage = null;
		List<string> unlockedList = null;
		switch (currentPage) {
		case SkinElement.Type.Legs:
			elementCurrentPage = GetCurrentTier ().legs;
			unlockedList = Var.unlockedLegSkins;
			break;
		case SkinElement.Type.Torso:
			elementCurrentPage = GetCurrentTier ().torsos;
			unlockedList = Var.unlockedTorsoSkins;
			break;
		case SkinElement.Type.Head:
			elementCurrentPage = GetCurrentTier ().heads;
			unlockedList = Var.unlockedHeadSkins;
			break;
		case SkinElement.Type.Weapon:
			elementCurrentPage = GetCurrentTier ().weapons;
			unlockedList = Var.unlockedWeapons;
			break;
		}
		if (unlockedList == null) {
			allUnlocked = false;
		} else {
			foreach (SkinElement element in elementCurrentPage) {
				if (element == null || element.generalType != SkinElement.GeneralType.SkinElement)
					continue;
				if (!unlockedList.Contains (element.name) && !element.alwaysUnlocked) {
					allUnlocked = false;
					break;
				}
			}
		}
	
		getGemsAmountText.text = "+" + Rennotra.Math.Math.GetNumberWithSuffix (Var.shopGetGemsAmount, 1);
		
		// When everything is owned, the button is greyed out and inactive. When score is short,
		// only CanBuy is cleared, so the button stays tappable and RandomButton plays the
		// not-enough-gems feedback.
		if (allUnlocked) {
			DisableRandomButton (true);
		} else {
			EnableRandomButton ();
			int price = GetRandomPrice ();
			randomButtonPriceText.text = Rennotra.Math.Math.GetNumberWithSuffix (price, 1);
			if (Var.score < price) {
				DisableRandomButton (false);
			} else {
				EnableRandomButton ();
			}
		}

		// Moves the highlight to the current tier's icon without rebuilding the icons.
		if (tierIcons != null && tierIcons.Count > 0)
			for (int i = 0; i < tiers.Count; i++)
				tierIcons [i].fill.gameObject.SetActive (currentTierId == i);
	}

	void AdjustTierSize () {
		float gap = tierTemplate.sizeDelta.x + tierGap;
		float targetWidth = gap * tiers.Count;
		tierHolder.sizeDelta = new Vector2 (targetWidth - tierGap, tierHolder.sizeDelta.y);
		for (int i = 0; i < tiers.Count; i++) {
			tiers [i].anchoredPosition = new Vector2 (gap * i, tiers [i].anchoredPosition.y);
		}
	}

	/// <summary>
	/// Null checks skip objects that are already destroyed; the lists are emptied so the next build
	/// starts indexing at 0.
	/// </summary>
	void Clear () {
		foreach (ShopSlot slot in skinSlots)
			if (slot != null && slot.gameObject)
				Destroy (slot.gameObject);
		skinSlots.Clear ();
		foreach (ShopTierIcon icon in tierIcons)
			if (icon != null && icon.gameObject)
				Destroy (icon.gameObject);
		tierIcons.Clear ();
		foreach (RectTransform tier in tiers)
			if (tier != null && tier.gameObject)
				Destroy (tier.gameObject);
		tiers.Clear ();
	}

	SkinTier GetCurrentTier () {
		return The.gameLogic.skinTiers [currentTierId];
	}

	public int GetRandomPrice () {
		SkinTier currentTier = GetCurrentTier ();
		// The price is chosen by how many slots in this tier's panel are already owned. For
		// example, 2 owned gives shopPrices[2], so the price rises as more of the tier is bought.
		RectTransform tier = tiers [currentTierId];
		ShopSlot[] skinSlotsInTier = tier.GetComponentsInChildren<ShopSlot> ();
		int unlockedInTier = 0;

		List<string> unlockedList = null;
		switch (currentPage) {
		case SkinElement.Type.Legs:
			unlockedList = Var.unlockedLegSkins;
			break;
		case SkinElement.Type.Torso:
			unlockedList = Var.unlockedTorsoSkins;
			break;
		case SkinElement.Type.Head:
			unlockedList = Var.unlockedHeadSkins;
			break;
		case SkinElement.Type.Weapon:
			unlockedList = Var.unlockedWeapons;
			break;
		}
		// A null or empty unlock list leaves the count at 0, which gives the first price.
		if (unlockedList != null && unlockedList.Count > 0) {
			foreach (ShopSlot slot in skinSlotsInTier) {
				if (slot == null || slot.skinElement == null)
					continue;
				if (unlockedList.Contains (slot.skinElement.name))
					unlockedInTier++;
			}
		}
		return Var.shopPrices [unlockedInTier];
	}

	public void RandomButton () {
		int price = GetRandomPrice ();
		// When the player cannot afford it, a feedback effect is cloned onto the canvas with a
		// sound and haptic error, and nothing is charged.
		if (Var.score < price) {
			GameEffect newEffect = Instantiate (notEnoughGemsEffect, notEnoughGemsEffect.transform.position, Quaternion.identity);
			newEffect.transform.SetParent (The.gameUI.canvas.transform);
			newEffect.transform.localScale = Vector3.one;
			newEffect.gameObject.SetActive (true);
			Audio.PlayClip (The.sounds.shopLockedClick, 1.0f);
			Vibration.Notification (IosTapticFeedback.NotificationFeedback.Error);
			return;
		} else {
			// Score is deducted here, before an element is picked.
			The.gameLogic.TakeScore (price, false);
		}
		SkinElement[] elementCurrentPage = null;
		List<string> unlockedList = null;
		switch (currentPage) {
		case SkinElement.Type.Legs:
			elementCurrentPage = GetCurrentTier ().legs;
			unlockedList = Var.unlockedLegSkins;
			break;
		case SkinElement.Type.Torso:
			elementCurrentPage = GetCurrentTier ().torsos;
			unlockedList = Var.unlockedTorsoSkins;
			break;
		case SkinElement.Type.Head:
			elementCurrentPage = GetCurrentTier ().heads;
			unlockedList = Var.unlockedHeadSkins;
			break;
		case SkinElement.Type.Weapon:
			elementCurrentPage = GetCurrentTier ().weapons;
			unlockedList = Var.unlockedWeapons;
			break;
		}
        // A missing list is replaced by a new one, which is written back to Var after the unlock.
        if (unlockedList == null)
            unlockedList = new List<string>();

        List<string> possibleElements = new List<string> ();
		List<string> highPriorityElements = new List<string> ();
		foreach (SkinElement element in elementCurrentPage) {
			// Candidates are non-null, not owned, not always unlocked, and purchasable skin
			// elements.
			if (element != null && !unlockedList.Contains (element.name) && !element.alwaysUnlocked && element.generalType == SkinElement.GeneralType.SkinElement) {
				possibleElements.Add (element.name);
				if (element.priority == SkinElement.Priority.High)
					highPriorityElements.Add (element.name);
			}
		}

		if (possibleElements.Count > 0) {
			string element = string.Empty;
			// When any high-priority candidate exists, the pick is made only among those. For
			// example, with 5 candidates and 1 high-priority, that one is always chosen.
			if (highPriorityElements != null && highPriorityElements.Count > 0) {
				element = highPriorityElements [Random.Range (0, highPriorityElements.Count)];
			} else {
				element = possibleElements [Random.Range (0, possibleElements.Count)];
			}
			unlockedList.Add (element);
			// The list is assigned back to the page's Var property, so a newly created list is
			// also stored.
			switch (currentPage) {
			case SkinElement.Type.Legs:
				Var.unlockedLegSkins = unlockedList;
				break;
			case SkinElement.Type.Torso:
				Var.unlockedTorsoSkins = unlockedList;
				break;
			case SkinElement.Type.Head:
				Var.unlockedHeadSkins = unlockedList;
				break;
			case SkinElement.Type.Weapon:
				Var.unlockedWeapons = unlockedList;
				break;
			}
			foreach (ShopSlot s in skinSlots) {
				// Slots are matched by object name against the element name, and only the first
				// match is unlocked.
				if (s != null && s.name == element) {
					s.Unlock ();
					break;
				}
			}
			Var.Save ();

			Audio.PlayClip (The.resources.sounds.unlockSkin, 1.0f);
			Vibration.Notification (IosTapticFeedback.NotificationFeedback.Success);
			// The blocker prevents input until RandomSkinBoughtSequence hides it after its 0.4 s
			// delay.
			The.gameUI.blockerRect.gameObject.SetActive (true);
			Refresh (false);
			StartCoroutine (RandomSkinBoughtSequence (element));
		}
	}

	/// <summary>
	/// Waits, equips the bought element with its effect, saves again, and releases the blocker.
	/// </summary>
	IEnumerator RandomSkinBoughtSequence (string boughtSkin) {
		yield return new WaitForSeconds (0.4f);
		EquipElement (boughtSkin, true);
		Var.Save ();
		The.gameUI.blockerRect.gameObject.SetActive (false);
	}

	public void GetGemsForAdButton () {
		// When offline, or when no rewarded ad is ready, it shows the can't-watch-ad feedback
		// instead.
		if (!GameLogic.IsConnectedToInternet ()) {
			CreateCantAdEffect ();
			return;
		}
		if (Heyzap.HZIncentivizedAd.IsAvailable ()) {
			Ads.ShowRewardedAd (adType.getGems);
		} else {
			CreateCantAdEffect ();
		}
	}

	/// <summary>
	/// Looks up the name among body skins, then among weapons. It does nothing for an unknown name
	/// or for the element already worn in that slot. Otherwise it plays the equip sound, applies
	/// the element, and soft-refreshes the shop.
	/// </summary>
	public void EquipElement (string elementName, bool withEffect) {
		SkinElement newSkin = null;
		foreach (BodySkin b in The.resources.skinElemnets) {
			if (b.name == elementName) {
				newSkin = b;
				break;
			}
		}
		if (newSkin == null) {
			foreach (Weapon w in The.resources.weapons) {
				if (w.name == elementName) {
					newSkin = w;
					break;
				}
			}
		}

		if (newSkin != null) {
			switch (newSkin.type) {
			case SkinElement.Type.Legs:
				if (The.player.legSkin.name == newSkin.name)
					return;
				break;
			case SkinElement.Type.Torso:
				if (The.player.torsoSkin.name == newSkin.name)
					return;
				break;
			case SkinElement.Type.Head:
				if (The.player.headSkin.name == newSkin.name)
					return;
				break;
			case SkinElement.Type.Weapon:
				if (The.player.weapon.name == newSkin.name)
					return;
				break;
			}
			if (newSkin.equipSound != null)
				Audio.PlayClip (newSkin.equipSound, 1.0f);

			// The cast follows the element's type, so weapons go to SetWeapon and every other type
			// to ApplyBodySkin.
			if (newSkin.type == SkinElement.Type.Weapon) {
				The.player.SetWeapon ((Weapon)newSkin);
			} else {
				The.player.ApplyBodySkin ((BodySkin)newSkin, withEffect);
			}
			Refresh (false);
		}

	}

	public void AddAdGems () {
		// Spawns the ad-reward gems from the get-gems button into the spawner box.
		The.gameUI.GemExplosion (Var.shopGetGemsAmount, getGemsButton.transform.position, gemSpawnerBox);
	}

	void EnableRandomButton () {
		randomButton.animator.SetBool ("CanBuy", true);
		randomButton.interactable = true;
		randomButton.animator.SetBool ("Disabled", false);
	}

	/// <summary>
	/// With grayScale false, only the CanBuy look is cleared and the button stays interactable.
	/// </summary>
	void DisableRandomButton (bool grayScale) {
		randomButton.animator.SetBool ("CanBuy", false);
		if (grayScale) {
			randomButton.interactable = false;
			randomButton.animator.SetBool ("Disabled", true);
		}
	}
		
	void CreateCantAdEffect () {
		GameEffect newEffect = Instantiate (cantAdEffect, cantAdEffect.transform.position, Quaternion.identity);
		newEffect.transform.SetParent (The.gameUI.canvas.transform);
		newEffect.transform.localScale = Vector3.one;
		newEffect.gameObject.SetActive (true);
		Audio.PlayClip (The.sounds.shopLockedClick, 1.0f);
		Vibration.Notification (IosTapticFeedback.NotificationFeedback.Error);
	}
}
