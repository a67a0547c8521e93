/*
 * Builds skin and weapon prefabs, the single shop tier, a dummy pawn, and the UI tree with its
 * shop and revive menus. The name arrays feed both the skin prefabs and HasButton's set of names.
 * Click presses a button by name through Press, which runs the button's action only when Shown or
 * the mode check finds it visible. HasButton checks a name against the same fixed, page and slot
 * names that Click matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Play {

	public static partial class Scene {

		// ~ ~ ~ ~ ~ SKINS ~ ~ ~ ~ ~

		static readonly string[] headNames = { "Turban", "Helmet", "Crown" };
		/// <summary>
		/// BuildSkins reads index 0 to 2 of the head, torso and leg arrays together, so each needs
		/// at least three entries.
		/// </summary>
		static readonly string[] torsoNames = { "Vest", "Armour", "Robe" };
		static readonly string[] legNames = { "Trousers", "Greaves", "Sandals" };
		static readonly string[] weaponNames = { "Sword", "Axe" };
		/// <summary>
		/// Sets the shop's page-button order and the page-TYPE names used by HasButton and Click.
		/// </summary>
		static readonly SkinElement.Type[] pageTypes = { SkinElement.Type.Head, SkinElement.Type.Torso, SkinElement.Type.Legs, SkinElement.Type.Weapon };

		static BodySkin SkinPrefab (string name, SkinElement.Type type, SkinElement.Priority priority) {
			GameObject go = NewPrefab (name);
			BodySkin skin = go.AddComponent<BodySkin> ();
			skin.type = type;
			skin.priority = priority;
			skin.icon = new Sprite ();
			// The mesh is a child object, and the icon is a new blank Sprite.
			New ("Mesh", go.transform).AddComponent<SkinnedMeshRenderer> ();
			return skin;
		}

		static BodySkin[] BuildSkins () {
			List<BodySkin> skins = new List<BodySkin> ();
			for (int i = 0; i < 3; i++) {
				// Only index 2 gets High priority, so Crown, Robe and Sandals are High and the
				// rest are Normal.
				SkinElement.Priority priority = i == 2 ? SkinElement.Priority.High : SkinElement.Priority.Normal;
				skins.Add (SkinPrefab (headNames [i], SkinElement.Type.Head, priority));
				skins.Add (SkinPrefab (torsoNames [i], SkinElement.Type.Torso, priority));
				skins.Add (SkinPrefab (legNames [i], SkinElement.Type.Legs, priority));
			}
			return skins.ToArray ();
		}

		/// <summary>
		/// The body is kinematic, so physics does not move the weapon on its own.
		/// </summary>
		static Weapon WeaponPrefab (string name) {
			GameObject go = NewPrefab (name);
			Weapon weapon = go.AddComponent<Weapon> ();
			weapon.type = SkinElement.Type.Weapon;
			weapon.icon = new Sprite ();
			weapon.body = go.AddComponent<Rigidbody> ();
			weapon.body.isKinematic = true;
			weapon.trail = New ("Trail", go.transform).AddComponent<WeaponTrail> ();
			weapon.trail.trailRenderer = weapon.trail.gameObject.AddComponent<MeshRenderer> ();
			return weapon;
		}

		/// <summary> One tier: the first of each kind is worn from the start, the others are bought. </summary>
		static List<SkinTier> BuildSkinTiers (GameResources resources) {
			SkinTier tier = new SkinTier ();
			List<SkinElement> heads = new List<SkinElement> (), torsos = new List<SkinElement> (), legs = new List<SkinElement> ();
			foreach (BodySkin skin in resources.skinElemnets) {
				// Anything that is neither Head nor Torso goes into legs.
				List<SkinElement> list = skin.type == SkinElement.Type.Head ? heads : skin.type == SkinElement.Type.Torso ? torsos : legs;
				// Only the first skin of each kind, in list order, is marked always unlocked,
				// because the list is still empty when it arrives. Later ones get false.
				skin.alwaysUnlocked = list.Count == 0;
				list.Add (skin);
			}
			// Only the first weapon is marked, so at least one weapon must exist. The rest keep
			// their own flag.
			resources.weapons [0].alwaysUnlocked = true;
			tier.heads = heads.ToArray ();
			tier.torsos = torsos.ToArray ();
			tier.legs = legs.ToArray ();
			tier.weapons = resources.weapons;
			return new List<SkinTier> { tier };
		}

		static DummyPawn DummyPrefab () {
			GameObject go = NewPrefab ("UIPawnDummy");
			DummyPawn dummy = go.AddComponent<DummyPawn> ();
			FillPawn (dummy, go.transform);
			return dummy;
		}

		// ~ ~ ~ ~ ~ UI ~ ~ ~ ~ ~

		static GameUI BuildUI () {
			GameObject go = New ("GameUI");
			GameUI ui = go.AddComponent<GameUI> ();
			ui.canvas = go.AddComponent<Canvas> ();
			ui.blockerRect = Rect ("Blocker", go.transform);
			// The blocker and the gem icon template start inactive.
			ui.blockerRect.gameObject.SetActive (false);
			ui.jumpBar = Rect ("JumpBar", go.transform).gameObject.AddComponent<JumpBar> ();
			ui.jumpBar.gameObject.AddComponent<CanvasGroup> ();
			ui.jumpBar.fill = Rect ("Fill", ui.jumpBar.transform).gameObject.AddComponent<Image> ();
			ui.gemIconTemplate = Rect ("Gem", go.transform);
			ui.gemIconTemplate.gameObject.SetActive (false);
			ui.gemCounter = Rect ("GemCounter", go.transform);
			ui.shopMenu = BuildShop (go.transform);
			ui.reviveScreen = BuildReviveScreen (go.transform);
			ControlsUI controls = Rect ("Controls", go.transform).gameObject.AddComponent<ControlsUI> ();
			controls.dPad = Rect ("DPad", controls.transform);
			return ui;
		}

		static RectTransform Rect (string name, Transform parent) {
			return New (name, parent).AddComponent<RectTransform> ();
		}

		static T Menu<T> (string name, Transform parent) where T : MenuScreen {
			RectTransform rect = Rect (name, parent);
			T screen = rect.gameObject.AddComponent<T> ();
			screen.anim = rect.gameObject.AddComponent<Animator> ();
			screen.canvasGroup = rect.gameObject.AddComponent<CanvasGroup> ();
			screen.title = Rect ("Title", rect).gameObject.AddComponent<Text> ();
			// Menus start inactive, so Click's checks on their buttons fail until the screen is
			// shown.
			rect.gameObject.SetActive (false);
			return screen;
		}

		static GameEffect UIEffect (string name, Transform parent) {
			GameEffect effect = Rect (name, parent).gameObject.AddComponent<GameEffect> ();
			// UI effects get a lifetime of 1.
			effect.lifetime = 1;
			return effect;
		}

		static ShopSlot Slot (string name, Transform parent) {
			ShopSlot slot = Rect (name, parent).gameObject.AddComponent<ShopSlot> ();
			slot.icon = Rect ("Icon", slot.transform).gameObject.AddComponent<Image> ();
			slot.lockedGraphics = Rect ("Locked", slot.transform).gameObject;
			slot.wornGraphics = Rect ("Worn", slot.transform).gameObject;
			slot.anim = slot.gameObject.AddComponent<Animator> ();
			return slot;
		}

		static ShopMenu BuildShop (Transform parent) {
			ShopMenu shop = Menu<ShopMenu> ("Shop", parent);
			Transform t = shop.transform;
			shop.tierScrollRect = Rect ("TierScroll", t).gameObject.AddComponent<ScrollRect> ();
			shop.tierHolder = Rect ("Tiers", shop.tierScrollRect.transform);
			shop.tierTemplate = Rect ("TierTemplate", t);
			// Only the tier template gets an explicit size, 600 by 800.
			shop.tierTemplate.sizeDelta = new Vector2 (600, 800);
			shop.tierIconHolder = Rect ("TierIcons", t);
			shop.tierIconTemplate = Rect ("TierIcon", t).gameObject.AddComponent<ShopTierIcon> ();
			shop.tierIconTemplate.fill = Rect ("Fill", shop.tierIconTemplate.transform).gameObject.AddComponent<Image> ();
			shop.skinElementTemplate = Slot ("SkinSlot", t);
			shop.emptySlotTemplate = Slot ("EmptySlot", t);
			shop.adSlotTemplate = Slot ("AdSlot", t);
			shop.notEnoughGemsEffect = UIEffect ("NotEnoughGems", t);
			shop.cantAdEffect = UIEffect ("CantAd", t);
			shop.randomButton = Rect ("RandomButton", t).gameObject.AddComponent<Button> ();
			shop.randomButton.gameObject.AddComponent<Animator> ();
			shop.randomButtonPriceText = Rect ("Price", shop.randomButton.transform).gameObject.AddComponent<Text> ();
			shop.getGemsButton = Rect ("GetGemsButton", t).gameObject.AddComponent<Button> ();
			shop.gemSpawnerBox = Rect ("GemSpawner", t);
			shop.getGemsAmountText = Rect ("Amount", shop.getGemsButton.transform).gameObject.AddComponent<Text> ();
			List<ShopPageButton> pages = new List<ShopPageButton> ();
			foreach (SkinElement.Type type in pageTypes) {
				// Objects are named TYPE + "Page", e.g. "HeadPage", but Click matches on "page-" +
				// type, not on the object's name.
				ShopPageButton page = Rect (type + "Page", t).gameObject.AddComponent<ShopPageButton> ();
				page.type = type;
				page.activeGraphics = Rect ("Active", page.transform).gameObject;
				page.inactiveGraphics = Rect ("Inactive", page.transform).gameObject;
				pages.Add (page);
			}
			shop.pageButtons = pages.ToArray ();
			return shop;
		}

		static GameButton Button (string name, Transform parent) {
			GameButton button = Rect (name, parent).gameObject.AddComponent<GameButton> ();
			// Each GameButton also gets an Image on the same object.
			button.gameObject.AddComponent<Image> ();
			return button;
		}

		static ReviveScreen BuildReviveScreen (Transform parent) {
			ReviveScreen screen = Menu<ReviveScreen> ("ReviveScreen", parent);
			Transform t = screen.transform;
			screen.reviveCostText = Rect ("Cost", t).gameObject.AddComponent<Text> ();
			screen.buyReviveButton = Button ("BuyButton", t);
			screen.adReviveButton = Button ("AdButton", t);
			screen.potionReviveButton = Button ("PotionButton", t);
			screen.reviveGraphics = Rect ("ReviveGraphics", t).gameObject;
			screen.skipLevelGraphics = Rect ("SkipLevelGraphics", t).gameObject;
			screen.revivePawnHolder = Rect ("RevivePawn", t);
			screen.skipLevelPawnHolder = Rect ("SkipLevelPawn", t);
			screen.floatingPotion = Rect ("FloatingPotion", t);
			screen.holdingPotionTemplate = Rect ("HoldingPotion", t);
			screen.potionHolder = Rect ("Potions", t).gameObject;
			// The revive screen holds a single potion image.
			screen.potions = new Image[] { Rect ("Potion", screen.potionHolder.transform).gameObject.AddComponent<Image> () };
			screen.progressFill = Rect ("Progress", t).gameObject.AddComponent<Image> ();
			return screen;
		}

		/// <summary>
		/// These fixed names are the cases of Click's switch.
		/// </summary>
		static readonly string[] buttons = { "play", "shop", "shop-close", "shop-random", "shop-gems", "revive-potion", "revive-ad", "revive-buy", "revive-cancel" };

		/// <summary> Whether the scene has a button that the start can click by that name: one of buttons, page-TYPE or slot-SKIN. </summary>
		public static bool HasButton (string name) {
			// The list is rebuilt on each call, adding page names from pageTypes and slot names
			// from all four name arrays, e.g. "page-Weapon" and "slot-Axe". It checks names only,
			// not whether the shop currently holds such a slot.
			List<string> names = new List<string> (buttons);
			foreach (SkinElement.Type type in pageTypes)
				names.Add ("page-" + type);
			foreach (string[] skins in new string[][] { headNames, torsoNames, legNames, weaponNames })
				foreach (string skin in skins)
					names.Add ("slot-" + skin);
			return names.Contains (name);
		}

		/// <summary> Presses a button as a tap would, so only while the scene shows it; false where it isn't shown, and nothing happens. </summary>
		public static bool Click (string name) {
			ShopMenu shop = The.gameUI.shopMenu;
			ReviveScreen revive = The.gameUI.reviveScreen;
			// Play and shop count as shown only in MainMenu mode with the shop closed.
			bool mainMenu = The.gameLogic.mode == GameMode.MainMenu && !The.gameUI.shopOpen;
			switch (name) {
			case "play": return Press (mainMenu, The.gameLogic.Play);
			case "shop": return Press (mainMenu, The.gameUI.ShopButton);
			// shop-close follows the shopOpen flag, while revive-cancel follows the revive
			// object's own activeSelf and does not check parents or interactable.
			case "shop-close": return Press (The.gameUI.shopOpen, shop.Cancel);
			case "shop-random": return Press (Shown (shop.randomButton), shop.RandomButton);
			case "shop-gems": return Press (Shown (shop.getGemsButton), shop.GetGemsForAdButton);
			case "revive-potion": return Press (Shown (revive.potionReviveButton), revive.UseRevivePotion);
			case "revive-ad": return Press (Shown (revive.adReviveButton), revive.AdButton);
			case "revive-buy": return Press (Shown (revive.buyReviveButton), revive.BuyButton);
			case "revive-cancel": return Press (revive.gameObject.activeSelf, revive.Cancel);
			}
			// page-Head, page-Torso, page-Legs, page-Weapon; slot-NAME
			foreach (ShopPageButton page in shop.pageButtons)
				if ("page-" + page.type == name)
					return Press (Shown (page), page.Select);
			foreach (ShopSlot slot in shop.skinSlots)
				if (slot && "slot-" + slot.name == name)
					return Press (Shown (slot), slot.Select);
			// An unknown name, or a name with no matching page or slot, presses nothing.
			return false;
		}

		/// <summary> Active in the scene, and a UI button only while interactable. </summary>
		static bool Shown (Component button) {
			// A component that isn't a Selectable passes on being active alone. activeInHierarchy
			// fails when any parent is inactive, such as a menu that has not been shown.
			Selectable selectable = button as Selectable;
			return button.gameObject.activeInHierarchy && (!selectable || selectable.interactable);
		}

		static bool Press (bool shown, System.Action onClick) {
			// The action runs only when shown, and the returned flag tells the caller whether the
			// press happened.
			if (shown)
				onClick ();
			return shown;
		}
	}
}
