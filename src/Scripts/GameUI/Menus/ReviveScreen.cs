/*
 * Shows a timed second-chance panel that either revives the player or skips the level, depending
 * on `type`. Open resets the `used` latch and starts a countdown coroutine. It then calls Refresh,
 * which builds a preview pawn for the current type and picks the visible buttons. The buy and
 * potion buttons go through Use, which stops the countdown and runs a type-specific animation
 * coroutine; that coroutine calls into game logic and closes the screen. If the countdown runs out
 * first, the revive is cancelled. Once a button action has set `used`, later presses are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;

public class ReviveScreen : MenuScreen {
	
	[Header ("Second Chance Screen")]
	public Type type;
	public Text reviveCostText;

	public GameButton buyReviveButton;
	public GameButton adReviveButton;
	public GameButton potionReviveButton;

	[Header ("Models")]
	public GameObject reviveGraphics;
	public GameObject skipLevelGraphics;

	public RectTransform revivePawnHolder;
	public RectTransform skipLevelPawnHolder;
	/// <summary>
	/// Preview model rebuilt by CreatePawn on each Refresh; the use sequences animate it, and the
	/// revive sequence attaches the potion to its right hand.
	/// </summary>
	DummyPawn pawn;
	/// <summary>
	/// Filled only in the revive branch of Refresh, so ReviveUseSequence depends on Refresh having
	/// run with Type.Revive.
	/// </summary>
	Renderer[] pawnRenderers;
	Color rimColor = new Color(0.3f, 0.55f, 1.0f, 1);

	[Header ("Potions")]
	public Transform floatingPotion;
	public Transform holdingPotionTemplate;

	public GameObject potionHolder;
	public Image[] potions;
	public Sprite potionFull;
	public Sprite potionEmpty;

	[Header ("Revive counter")]
	public Image progressFill;
	/// <summary>
	/// Handle to the countdown started in Open; Use and Close stop it so the timeout cannot cancel
	/// a revive that is already under way.
	/// </summary>
	Coroutine reviveCoroutine;

	/// <summary>
	/// Latch reset in Open and set by Use, AdButton or Cancel; every button handler returns early
	/// once it is set.
	/// </summary>
	internal bool used;

	public override void Awake () {
		base.Awake ();
		// The template stays hidden; ReviveUseSequence activates a clone of it.
		holdingPotionTemplate.gameObject.SetActive (false);
	}

	public override void Open (bool useAnimation = true, bool setPreviousMenu = true) {
		base.Open (useAnimation, setPreviousMenu);

		if (pawn)
			Destroy (pawn.gameObject);

		used = false;
		// The countdown starts before Refresh, so the bar begins draining while the preview is
		// being built.
		reviveCoroutine = StartCoroutine (ReviveSequence ());

		Refresh ();
	}

	public void BuyButton () {
		if (used)
			return;
		// Blocks further taps on the whole panel while the use sequence plays.
		canvasGroup.interactable = false;
		The.gameUI.ClickFeedback (null);
		Use ();
	}

	public void UseRevivePotion () {
		if (used)
			return;
		canvasGroup.interactable = false;
		The.gameUI.ClickFeedback (null);
		// Clamped at zero, so a count of 2 becomes 1 and a count of 0 stays 0; Use runs either
		// way.
		Var.revivePotionCount = Mathf.Max (0, Var.revivePotionCount - 1);
		Use ();
	}

	void SetPotionIcons () {
		// The potion row belongs only to the revive variant.
		potionHolder.SetActive (type == Type.Revive);

		if (type != Type.Revive)
			return;

		for (int i = 0; i < potions.Length; i++) {
			// Icon i is full while the count exceeds i. For example, a count of 2 with three icons
			// gives full, full, empty.
			if (Var.revivePotionCount > i) {
				potions [i].sprite = potionFull;
			} else {
				potions [i].sprite = potionEmpty;
			}
		}
	}

	public void AdButton () {
		if (used)
			return;
		// When offline outside the editor, it returns before setting the latch, so the player can
		// still choose another option.
		if (!GameLogic.IsConnectedToInternet () && !Application.isEditor)
			return;
		canvasGroup.interactable = false;
		used = true;
		The.gameUI.ClickFeedback (null);
		// The ad is shown only when the ad network reports one ready.
		if (Ads.IsHeyzapAdAvailable ())
			Ads.ShowRewardedAd (adType.revive);
	}

	public override void Cancel () {
		if (used)
			return;
		used = true;
		canvasGroup.interactable = false;
		The.gameUI.ClickFeedback (null);
		// Closing first stops the countdown, so CancelRevive is reached once from here rather than
		// again on timeout.
		Close (true);
		The.gameLogic.CancelRevive ();
	}

	public override void Close (bool useAnimation = true) {
		base.Close (useAnimation);
		if (reviveCoroutine != null)
			StopCoroutine (reviveCoroutine);
	}

	public void Use () {
		if (used)
			return;
		used = true;

		// Stopping the countdown keeps ReviveSequence from calling CancelRevive in the middle of
		// the use animation.
		if (reviveCoroutine != null)
			StopCoroutine (reviveCoroutine);
		
		switch (type) {
		case Type.Revive:
			StartCoroutine (ReviveUseSequence ());
			break;
		case Type.SkipLevel:
			AnalyticsEvent.LevelSkip (Var.currentLevel, null);
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent (GameAnalyticsSDK.GAProgressionStatus.Complete, "Skip level", "Level " + Var.currentLevel, "Deaths " + Var.deathsInLevel);
			StartCoroutine (LevelSkipUseSequence ());
			break;
		default:
			break;
		}
	}

	IEnumerator ReviveUseSequence () {
		pawn.animator.SetTrigger ("ReviveUse");
		Audio.PlayClip (The.resources.sounds.reviveUse, 1.0f);

		floatingPotion.gameObject.SetActive (true);
		float t = 0;
		while (t < 1.0f) {
			// Dividing by 0.25 makes t reach 1 in about a quarter second, so the potion scales
			// from 0 up to 25.
			t += Time.deltaTime / 0.25f;
			floatingPotion.localScale = Vector3.one * 25 * t;
			yield return null;
		}
		yield return new WaitForSeconds (0.25f);
		floatingPotion.gameObject.SetActive (false);

		// The clone is parented to the pawn's right-hand bone and reset to local identity so it
		// sits in the hand.
		Transform newBag = Instantiate (holdingPotionTemplate);
		newBag.SetParent (pawn.bones.handR);
		newBag.localPosition = Vector3.zero;
		newBag.localRotation = Quaternion.identity;
		newBag.localScale = Vector3.one;
		newBag.gameObject.SetActive (true);

		yield return new WaitForSeconds (1.0f);

		// Here t grows by deltaTime alone, so the rim glow ramps over one second: the multiplier
		// goes from 1 to 3 and the power from 1 to 0.
		t = 0;
		while (t < 1.0f) {
			t += Time.deltaTime;
			foreach (Renderer r in pawnRenderers) {
				r.material.SetFloat ("_RimMultiplier", Mathf.Lerp (1, 3, t));
				r.material.SetFloat ("_RimPower", Mathf.Lerp (1, 0, t));
			}
			yield return null;
		}

		The.gameLogic.Revive ();
		Close (true);
	}

	IEnumerator LevelSkipUseSequence () {
		pawn.animator.SetBool ("Running", true);
		Audio.PlayClip (The.resources.sounds.levelSkipUse, 1.0f);
		// The screen's own animator plays the closing motion, so Close is called without animation
		// 0.7 s later.
		anim.SetTrigger ("LevelSkipClose");
		yield return new WaitForSeconds (0.7f);
		Close (false);
		The.gameLogic.GotoNextLevel (0.5f);
	}

	public void Refresh () {
		// Both graphic sets and the floating potion are hidden first, then only the set for the
		// current type is shown.
		reviveGraphics.SetActive (false);
		skipLevelGraphics.SetActive (false);
		floatingPotion.gameObject.SetActive (false);

		switch (type) {
		case Type.Revive:
			anim.SetBool ("IsLevelSkip", false);
			reviveGraphics.SetActive (true);
			CreatePawn (revivePawnHolder);
			pawn.animator.SetBool ("Grounded", false);
			pawn.animator.SetBool ("Running", false);
			pawn.animator.SetBool ("ReviveFloat", true);
            // These renderers are cached for the glow ramp in ReviveUseSequence.
            pawnRenderers = pawn.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in pawnRenderers) {
				r.material.SetColor ("_RimColor", rimColor);
				r.material.SetFloat ("_RimMultiplier", 1.0f);
			}
			potionReviveButton.gameObject.SetActive (Var.revivePotionCount > 0);
			adReviveButton.color = GameButton.ColorType.Green;
			title.text = "REVIVE?";
			break;
		case Type.SkipLevel:
			anim.SetBool ("IsLevelSkip", true);
			skipLevelGraphics.SetActive (true);
			CreatePawn (skipLevelPawnHolder);
			pawn.animator.SetBool ("Grounded", true);
			pawn.animator.SetBool ("Running", false);
			pawn.animator.SetBool ("LevelSkip", true);
			potionReviveButton.gameObject.SetActive (false);
			adReviveButton.color = GameButton.ColorType.Purple;
			title.text = "SKIP LEVEL?";
			break;
		default:
			break;
		}

		adReviveButton.Refresh ();
		reviveCostText.text = "    " + Var.GetReviveCost ().ToString ();
		adReviveButton.Refresh ();

		// The editor counts as having an ad, so the ad button can be tested there.
		bool adsAvailable = (Ads.IsHeyzapAdAvailable () || Application.isEditor);

		if (!adsAvailable)
			Heyzap.HZIncentivizedAd.Fetch ();

		buyReviveButton.gameObject.SetActive (false);
		adReviveButton.gameObject.SetActive (adsAvailable);

		if (adsAvailable)
			AnalyticsEvent.AdOffer (true, null, null, null);
	}

	void CreatePawn (Transform holder) {
		if (pawn)
			Destroy (pawn.gameObject);

		// Any earlier preview is destroyed first, so only one pawn exists at a time.
		pawn = Instantiate (The.resources.prefabs.uiPawnDummy, holder.position, holder.rotation);
		pawn.transform.SetParent (holder);
		pawn.transform.localScale = Vector3.one;
		pawn.transform.localPosition = Vector3.zero;
		pawn.Setup (The.player, 0.5f);
	}

	IEnumerator ReviveSequence () {
		// The fill starts full, waits 0.4 s, then drains over 6 s (t gains deltaTime/6 per frame),
		// so it is at 0.5 three seconds into the drain. After that, the revive is cancelled and
		// the screen closes.
		progressFill.fillAmount = 1.0f;
		yield return new WaitForSeconds (0.4f);
		float t = 0;
		while (t < 1.0f) {
			t += Time.deltaTime / 6.0f;
			progressFill.fillAmount = Mathf.Lerp (1, 0, t);
			yield return null;
		}
		The.gameLogic.CancelRevive ();
		Close (true);
	}

	public enum Type {
		Revive,
		SkipLevel
	}
}
