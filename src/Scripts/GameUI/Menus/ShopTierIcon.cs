/*
 * Holds a single Image reference, fill, and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTierIcon : MonoBehaviour {

	public Image fill;
}
