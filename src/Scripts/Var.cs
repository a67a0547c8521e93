/*
 * Static game state read and written throughout the game: progress, revive-potion counters,
 * settings, worn and unlocked skins, and tuning values. Load reads every stored field from
 * PlayerPrefs with a default, and Save writes them all back and flushes. Tuning values are never
 * stored, so they always keep their coded values. Each unlock list is stored as a single
 * comma-joined string.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> Saved game state (PlayerPrefs) and tuning values. </summary>
public static class Var {

	// Progress
	public static int currentLevel = 1;
	public static int score;
	public static int deathsInLevel;
	public static bool needsTutorial = true;

	// Revive potions
	public static int revivePotionCount;
	/// <summary>
	/// Raised once for every level build in GameLogic.
	/// </summary>
	public static int runsSinceRevivePotion;
	public static bool reviveSpawned;

	// Settings
	public static ControlsMode controlsMode = ControlsMode.Runner;
	public static DPadShape dPadShape = DPadShape.X;
	public static bool manualLedgeJumping;
	public static bool goreEnabled = true;

	// Skins (empty / null = the player's default)
	public static string appliedHeadSkin = "";
	public static string appliedTorsoSkin = "";
	public static string appliedLegSkin = "";
	/// <summary>
	/// Null means no weapon has been chosen. Save stores null as an empty string, and Load turns
	/// that back into null.
	/// </summary>
	public static string currentWeapon;
	public static List<string> unlockedHeadSkins = new List<string> ();
	public static List<string> unlockedTorsoSkins = new List<string> ();
	public static List<string> unlockedLegSkins = new List<string> ();
	public static List<string> unlockedWeapons = new List<string> ();

	// Tuning
	public static float revivePotionChance = 30f; // percent
	public static int revivePotionPeriod = 3; // levels between potions
	public static int maxRevivePotions = 3;
	public static int reviveStartPosition = 1; // puzzles before a potion can show up
	public static bool alwaysSpawnPotions = false;
	public static int[] shopPrices = { 100, 150, 200, 300, 400, 500, 650, 800, 1000, 1250, 1500, 2000 };
	public static int shopGetGemsAmount = 50;
	public static int reviveCost = 100;

	public static int GetReviveCost () {
		// The cost scales with deaths in the level: with reviveCost 100, zero or one death costs
		// 100 and three deaths cost 300.
		return reviveCost * (deathsInLevel > 0 ? deathsInLevel : 1);
	}

	public static void Load () {
		// Each default matches its field initializer, so a first run with no saved data starts at
		// level 1 with the tutorial on.
		currentLevel = PlayerPrefs.GetInt ("currentLevel", 1);
		score = PlayerPrefs.GetInt ("score", 0);
		deathsInLevel = PlayerPrefs.GetInt ("deathsInLevel", 0);
		// Bools are stored as 0 or 1, and any stored value other than 1 reads as false.
		needsTutorial = PlayerPrefs.GetInt ("needsTutorial", 1) == 1;
		revivePotionCount = PlayerPrefs.GetInt ("revivePotionCount", 0);
		runsSinceRevivePotion = PlayerPrefs.GetInt ("runsSinceRevivePotion", 0);
		reviveSpawned = PlayerPrefs.GetInt ("reviveSpawned", 0) == 1;
		// Enums are stored as ints, so reordering ControlsMode or DPadShape changes what existing
		// saves mean.
		controlsMode = (ControlsMode)PlayerPrefs.GetInt ("controlsMode", (int)ControlsMode.Runner);
		dPadShape = (DPadShape)PlayerPrefs.GetInt ("dPadShape", (int)DPadShape.X);
		manualLedgeJumping = PlayerPrefs.GetInt ("manualLedgeJumping", 0) == 1;
		goreEnabled = PlayerPrefs.GetInt ("goreEnabled", 1) == 1;
		appliedHeadSkin = PlayerPrefs.GetString ("appliedHeadSkin", "");
		appliedTorsoSkin = PlayerPrefs.GetString ("appliedTorsoSkin", "");
		appliedLegSkin = PlayerPrefs.GetString ("appliedLegSkin", "");
		currentWeapon = PlayerPrefs.GetString ("currentWeapon", "");
		if (currentWeapon == "")
			currentWeapon = null;
		unlockedHeadSkins = LoadList ("unlockedHeadSkins");
		unlockedTorsoSkins = LoadList ("unlockedTorsoSkins");
		unlockedLegSkins = LoadList ("unlockedLegSkins");
		unlockedWeapons = LoadList ("unlockedWeapons");
	}

	public static void Save () {
		PlayerPrefs.SetInt ("currentLevel", currentLevel);
		PlayerPrefs.SetInt ("score", score);
		PlayerPrefs.SetInt ("deathsInLevel", deathsInLevel);
		PlayerPrefs.SetInt ("needsTutorial", needsTutorial ? 1 : 0);
		PlayerPrefs.SetInt ("revivePotionCount", revivePotionCount);
		PlayerPrefs.SetInt ("runsSinceRevivePotion", runsSinceRevivePotion);
		PlayerPrefs.SetInt ("reviveSpawned", reviveSpawned ? 1 : 0);
		PlayerPrefs.SetInt ("controlsMode", (int)controlsMode);
		PlayerPrefs.SetInt ("dPadShape", (int)dPadShape);
		PlayerPrefs.SetInt ("manualLedgeJumping", manualLedgeJumping ? 1 : 0);
		PlayerPrefs.SetInt ("goreEnabled", goreEnabled ? 1 : 0);
		PlayerPrefs.SetString ("appliedHeadSkin", appliedHeadSkin ?? "");
		PlayerPrefs.SetString ("appliedTorsoSkin", appliedTorsoSkin ?? "");
		PlayerPrefs.SetString ("appliedLegSkin", appliedLegSkin ?? "");
		PlayerPrefs.SetString ("currentWeapon", currentWeapon ?? "");
		// Names must not contain commas, because LoadList splits on them.
		PlayerPrefs.SetString ("unlockedHeadSkins", string.Join (",", unlockedHeadSkins));
		PlayerPrefs.SetString ("unlockedTorsoSkins", string.Join (",", unlockedTorsoSkins));
		PlayerPrefs.SetString ("unlockedLegSkins", string.Join (",", unlockedLegSkins));
		PlayerPrefs.SetString ("unlockedWeapons", string.Join (",", unlockedWeapons));
		// Writes the preferences to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save ();
	}

	static List<string> LoadList (string key) {
		string saved = PlayerPrefs.GetString (key, "");
		// An empty string is special-cased because "".Split gives a list holding one empty name.
		return saved == "" ? new List<string> () : new List<string> (saved.Split (','));
	}
}
