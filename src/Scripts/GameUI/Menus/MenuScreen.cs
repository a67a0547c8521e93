/*
 * Shows and hides a menu panel, with optional animation. Close fires the "Close" trigger and
 * deactivates the object after closeTime through a single coroutine. Open stops any pending close,
 * so reopening during the close animation keeps the panel active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreen : MonoBehaviour {

	[Header ("Menu Screen")]
	public Animator anim;
	public CanvasGroup canvasGroup;
	public Text title;
	public float closeTime = 0.3f;

	Coroutine closeCoroutine;

	public virtual void Awake () {
		if (!anim)
			anim = GetComponent<Animator> ();
		if (!canvasGroup)
			canvasGroup = GetComponent<CanvasGroup> ();
	}

	public virtual void Open (bool useAnimation = true, bool setPreviousMenu = true) {
		if (closeCoroutine != null)
			StopCoroutine (closeCoroutine);
		closeCoroutine = null;
		gameObject.SetActive (true);
		canvasGroup.interactable = true;
		if (useAnimation)
			anim.SetTrigger ("Open");
	}

	public virtual void Close (bool useAnimation = true) {
		canvasGroup.interactable = false;
		// Closing the shop menu also clears the shopOpen flag on GameUI.
		if (this == The.gameUI.shopMenu)
			The.gameUI.shopOpen = false;
		// An inactive object cannot start coroutines, so an inactive panel, or a close without
		// animation, is switched off directly.
		if (useAnimation && gameObject.activeInHierarchy) {
			anim.SetTrigger ("Close");
			// Only one delayed close is kept at a time.
			if (closeCoroutine == null)
				closeCoroutine = StartCoroutine (CloseSequence ());
		} else {
			gameObject.SetActive (false);
		}
	}

	IEnumerator CloseSequence () {
		yield return new WaitForSeconds (closeTime);
		closeCoroutine = null;
		gameObject.SetActive (false);
	}

	public virtual void Cancel () {
		Close (true);
	}
}
