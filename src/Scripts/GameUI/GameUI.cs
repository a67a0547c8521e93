/*
 * Holds the canvas and menus and plays shared UI effects. A button press gives haptic feedback and
 * a 0.2-second scale punch. GemExplosion flies gem icons out to random spots around box and then
 * into gemCounter. Only after the flight does it add the gems to Var.score, save, and refresh the
 * shop.
 */
using System.Collections;
using UnityEngine;

public class GameUI : MonoBehaviour {

	public Canvas canvas;
	public JumpBar jumpBar;
	public RectTransform blockerRect;

	[Header ("Menus")]
	public ShopMenu shopMenu;
	public ReviveScreen reviveScreen;
	internal bool shopOpen;

	[Header ("Gem explosion")]
	public Transform gemIconTemplate;
	public Transform gemCounter;
	public int maxExplosionGems = 10;
	public float gemBurstRadius = 80f;

	void Awake () {
		The.gameUI = this;
	}

	public void ShopButton () {
		ClickFeedback (null);
		shopOpen = true;
		shopMenu.Open ();
	}

	public void ClickFeedback (GameButton button) {
		Vibration.Impact (0, false);
		if (button)
			StartCoroutine (ClickPunchSequence (button.transform));
	}

	IEnumerator ClickPunchSequence (Transform button) {
		float t = 0;
		while (t < 1) {
			// Scales from 0.85 up to 1 over 0.2 seconds. Lerp clamps t, so the last frame lands
			// exactly on 1.
			t += Time.deltaTime / 0.2f;
			button.localScale = Vector3.one * Mathf.Lerp (0.85f, 1, t);
			yield return null;
		}
	}

	public void GemExplosion (int amount, Vector3 worldPos, Transform box) {
		StartCoroutine (GemExplosionSequence (amount, worldPos, box));
	}

	IEnumerator GemExplosionSequence (int amount, Vector3 worldPos, Transform box) {
		// Always shows between 1 and maxExplosionGems icons but credits the full amount. With the
		// default of 10, an amount of 25 shows 10 icons and adds 25.
		int count = Mathf.Clamp (amount, 1, maxExplosionGems);
		Transform[] gems = new Transform[count];
		Vector3[] burstPoints = new Vector3[count];
		for (int i = 0; i < count; i++) {
			gems [i] = Instantiate (gemIconTemplate, worldPos, Quaternion.identity);
			gems [i].SetParent (canvas.transform);
			gems [i].localScale = Vector3.one;
			gems [i].gameObject.SetActive (true);
			// Each icon's burst point lies in a square of ±gemBurstRadius canvas units around box,
			// converted to screen pixels.
			burstPoints [i] = box.position + new Vector3 (Random.Range (-1f, 1f), Random.Range (-1f, 1f), 0) * gemBurstRadius * canvas.scaleFactor;
		}

		float t = 0;
		while (t < 1) {
			t += Time.deltaTime / 0.35f;
			for (int i = 0; i < count; i++)
				gems [i].position = Vector3.Lerp (worldPos, burstPoints [i], 1 - (1 - t) * (1 - t));
			yield return null;
		}
		t = 0;
		while (t < 1) {
			t += Time.deltaTime / 0.5f;
			for (int i = 0; i < count; i++)
				gems [i].position = Vector3.Lerp (burstPoints [i], gemCounter.position, t * t);
			yield return null;
		}
		foreach (Transform gem in gems)
			Destroy (gem.gameObject);

		Var.score += amount;
		Var.Save ();
		shopMenu.Refresh (false);
	}
}
