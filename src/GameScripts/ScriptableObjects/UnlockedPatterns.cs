/*
 * Asset that lists pattern names to unlock and the level at which they unlock.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "Unlocked patterns", menuName = "PoP/Unlocked patterns", order = 2)]
public class UnlockedPatterns : ScriptableObject {

	public string[] PatternsToUnlock;
	public int UnlockPatternsAtLevel = 20;

}
