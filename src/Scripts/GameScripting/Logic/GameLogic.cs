/*
 * Builds and runs the levels. Start builds the level saved in Var.currentLevel. BuildLevel takes
 * its pattern choices, per-pattern seeds and difficulties from a System.Random seeded with that
 * number, so they repeat whenever the same number is built. GameOver splits two ways: a win waits
 * and advances the level through NextLevelSequence, and a death raises Var.deathsInLevel and opens
 * the revive screen, which comes back through Revive or CancelRevive. FixedUpdate keeps
 * currentPattern on the pattern the player has reached, and Revive respawns the player there.
 * BuildLevel clears and refills the lists of level content and the run flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLogic : MonoBehaviour {

	internal GameMode mode = GameMode.None;
	internal GameOverType gameOverType = GameOverType.None;
	internal bool cutscene;
	internal bool reviving;
	internal float startPosition;

	[Header ("Levels")]
	public Level[] levels;
	public Pattern[] patterns;
	/// <summary>
	/// Once Var.deathsInLevel reaches this value, the revive screen offers to skip the level
	/// instead of reviving.
	/// </summary>
	public int deathsBeforeSkipLevel = 3;
	internal Level currentLevel;

	[Header ("Physics")]
	public LayerMask solidLayers;

	[Header ("Shop")]
	public List<SkinTier> skinTiers = new List<SkinTier> ();
	public Weapon defaultWeapon;

	// Level content
	internal List<Pawn> pawns = new List<Pawn> ();
	internal List<Platform> platforms = new List<Platform> ();
	internal List<Block> blocks = new List<Block> ();
	internal List<Ledge> ledges = new List<Ledge> ();
	internal List<Trigger> triggers = new List<Trigger> ();
	internal List<Enemy> enemies = new List<Enemy> ();
	internal List<Pattern> levelPatterns = new List<Pattern> ();
	internal Pattern currentPattern;
	internal int currentPuzzleAmount;
	internal TilePiece[] tilePieces = new TilePiece[0];
	GameObject levelHolder;

	void Awake () {
		The.gameLogic = this;
		Var.Load ();
	}

	void Start () {
		SwitchMode (GameMode.MainMenu);
		// Var.Load has already run in Awake, so the saved level is built while the mode is still
		// MainMenu.
		GotoSpecificLevel (GetLevel (Var.currentLevel), true);
	}

	void FixedUpdate () {
		if (!The.player)
			return;
		// Scans in build order and keeps the last pattern whose origin x the player has reached.
		foreach (Pattern pattern in levelPatterns)
			if (pattern && The.player.transform.position.x >= pattern.transform.position.x)
				currentPattern = pattern;
	}

	/// <summary> The main menu's play button. </summary>
	public void Play () {
		// Play only acts from the main menu, so a second press during gameplay does nothing.
		if (mode != GameMode.MainMenu)
			return;
		SwitchMode (GameMode.Gameplay);
		The.world.ambientSource.volume = 1;
	}

	void SwitchMode (GameMode target) {
		mode = target;
		// Every mode other than GameOver clears the game-over reason. GameOver sets its type after
		// this call.
		if (target != GameMode.GameOver)
			gameOverType = GameOverType.None;
	}

	// ~ ~ ~ ~ ~ LEVEL BUILDING ~ ~ ~ ~ ~

	public Pattern GetPatternByName (string patternName) {
		// Does a linear search by name, where the first match wins. An unknown name returns null.
		foreach (Pattern pattern in patterns)
			if (pattern.name == patternName)
				return pattern;
		return null;
	}

	public void GotoSpecificLevel (Level level, bool rebuild) {
		// Without rebuild, asking for the level that is already loaded does nothing.
		if (level == currentLevel && !rebuild)
			return;
		int index = System.Array.IndexOf (levels, level);
		// The saved number changes only when it does not already map to this level. With 10
		// levels, number 12 maps to index 1, so it is kept instead of being reset to 2, and the
		// seed stays 12.
		if (index >= 0 && GetLevel (Var.currentLevel) != level)
			Var.currentLevel = index + 1;
		currentLevel = level;
		BuildLevel ();
	}

	/// <summary> Levels repeat after the last one. </summary>
	Level GetLevel (int number) {
		// Numbers start at 1. With 5 levels, number 7 gives (7-1)%5 = 1, which is the second
		// level.
		return levels [(number - 1) % levels.Length];
	}

	public void GotoNextLevel (float delay) {
		StartCoroutine (NextLevelSequence (delay));
	}

	IEnumerator NextLevelSequence (float delay) {
		// The mode stays GameOver until this sequence ends, so further GameOver calls are ignored
		// during the delay.
		yield return new WaitForSeconds (delay);
		Var.currentLevel++;
		Var.deathsInLevel = 0;
		Var.Save ();
		GotoSpecificLevel (GetLevel (Var.currentLevel), true);
		SwitchMode (GameMode.Gameplay);
	}

	/// <summary> The level's patterns, each with the seed it is built by, so that the length counts the middle pieces it will have. </summary>
	List<Pattern> GetLevelPatterns (Level level, System.Random random, List<int> seeds) {
		List<Pattern> result = new List<Pattern> ();
		// Sums the end-point x that each added pattern reports for its seed. The end pattern is
		// added after the loop and does not count toward level.length.
		float length = 0;
		foreach (string patternName in level.startPatterns)
			length += AddPattern (result, seeds, GetPatternByName (patternName), random);
		if (level.progressionType == Level.ProgressionType.Random) {
			// Random levels draw, with repeats, from the patterns inside the level's difficulty
			// range, excluding the start and end patterns.
			List<Pattern> fitting = new List<Pattern> ();
			foreach (Pattern pattern in patterns)
				if (pattern.difficulty >= level.minDifficulty && pattern.difficulty <= level.maxDifficulty && pattern.name != level.endPattern && System.Array.IndexOf (level.startPatterns, pattern.name) < 0)
					fitting.Add (pattern);
			// Stops when the sum reaches level.length or nothing fits. A target of 100 with
			// 40-long pieces adds three pieces (40, 80, 120), so the total can overshoot by up to
			// one piece.
			while (fitting.Count > 0 && length < level.length)
				length += AddPattern (result, seeds, fitting [random.Next (fitting.Count)], random);
		}
		AddPattern (result, seeds, GetPatternByName (level.endPattern), random);
		return result;
	}

	float AddPattern (List<Pattern> result, List<int> seeds, Pattern pattern, System.Random random) {
		result.Add (pattern);
		// The seed is drawn from the same random as the picks and lies in 1..999. BuildLevel
		// passes it to Generate so the built pattern matches the length measured here.
		seeds.Add (random.Next (1, 1000));
		return pattern.GetEndPoint (seeds [seeds.Count - 1]).x;
	}

	void BuildLevel () {
		if (levelHolder) {
			// Destroy takes effect only at the end of the frame, so deactivating first stops the
			// old level at once.
			levelHolder.SetActive (false);
			Destroy (levelHolder);
		}
		if (The.world)
			The.world.generatedCornerBricks.Clear ();
		levelPatterns.Clear ();
		enemies.Clear ();
		cutscene = false;
		reviving = false;
		currentPuzzleAmount = 0;
		Var.reviveSpawned = false;
		// Every build, rebuilds included, counts as a run for revive-potion timing.
		Var.runsSinceRevivePotion++;

		The.world.SetEnvironment (currentLevel.environment);

		levelHolder = new GameObject ("Level " + Var.currentLevel);
		// The same level number always gives the same picks, seeds and difficulties. A
		// wrapped-around number reuses the same Level asset but gets different picks.
		System.Random random = new System.Random (Var.currentLevel);
		Vector3 position = Vector3.zero;
		List<int> seeds = new List<int> ();
		List<Pattern> prefabs = GetLevelPatterns (currentLevel, random, seeds);
		for (int i = 0; i < prefabs.Count; i++) {
			// Each pattern is placed at the previous pattern's end point, so the pieces chain from
			// the origin.
			Pattern pattern = Instantiate (prefabs [i], position, Quaternion.identity);
			pattern.name = prefabs [i].name;
			pattern.transform.SetParent (levelHolder.transform);
			// The difficulty is drawn from the same random after all the seeds. The +1 is needed
			// because the upper bound of Next is exclusive.
			pattern.Generate (seeds [i], random.Next (currentLevel.minDifficulty, currentLevel.maxDifficulty + 1));
			if (pattern.isPuzzle)
				currentPuzzleAmount++;
			enemies.AddRange (pattern.enemies);
			levelPatterns.Add (pattern);
			position = pattern.endPoint.position;
		}
		// GetLevelPatterns always adds the end pattern, so this list has at least one entry.
		currentPattern = levelPatterns [0];

		// Runs three separate passes, so every piece is Setup before any piece runs Generate, and
		// every piece is generated before any runs LateGenerate.
		tilePieces = levelHolder.GetComponentsInChildren<TilePiece> ();
		foreach (TilePiece piece in tilePieces)
			piece.Setup ();
		foreach (TilePiece piece in tilePieces)
			piece.Generate ();
		foreach (TilePiece piece in tilePieces)
			piece.LateGenerate ();

		// Passing true also collects content on inactive objects.
		platforms = new List<Platform> (levelHolder.GetComponentsInChildren<Platform> (true));
		blocks = new List<Block> (levelHolder.GetComponentsInChildren<Block> (true));
		ledges = new List<Ledge> (levelHolder.GetComponentsInChildren<Ledge> (true));
		triggers = new List<Trigger> (levelHolder.GetComponentsInChildren<Trigger> (true));

		SpawnPlayer (currentPattern);
	}

	void SpawnPlayer (Pattern pattern) {
		// Falls back to the pattern's origin when it has no start point.
		The.player.SnapToPosition (pattern.startPoint ? pattern.startPoint.position : pattern.transform.position);
		The.player.Revive ();
	}

	// ~ ~ ~ ~ ~ GAME OVER ~ ~ ~ ~ ~

	public void GameOver (GameOverType type) {
		// Only the first game over counts until the mode changes again, so a win and a death
		// cannot both be handled.
		if (mode == GameMode.GameOver)
			return;
		SwitchMode (GameMode.GameOver);
		gameOverType = type;
		switch (type) {
		case GameOverType.Win:
			Var.deathsInLevel = 0;
			GotoNextLevel (3.0f);
			break;
		case GameOverType.Death:
			Var.deathsInLevel++;
			// Saving here keeps the death count if the game closes before the revive screen is
			// answered.
			Var.Save ();
			StartCoroutine (OpenReviveScreen ());
			break;
		}
	}

	IEnumerator OpenReviveScreen () {
		reviving = true;
		yield return new WaitForSeconds (1.0f);
		// With deathsBeforeSkipLevel at 3, deaths 1 and 2 offer a revive, and the third death
		// onward offers a skip.
		The.gameUI.reviveScreen.type = Var.deathsInLevel >= deathsBeforeSkipLevel ? ReviveScreen.Type.SkipLevel : ReviveScreen.Type.Revive;
		The.gameUI.reviveScreen.Open ();
	}

	/// <summary> Brings the player back on the current pattern. </summary>
	public void Revive () {
		SwitchMode (GameMode.Gameplay);
		reviving = false;
		Var.Save ();
		SpawnPlayer (currentPattern);
	}

	/// <summary> Restarts the level from its start. </summary>
	public void CancelRevive () {
		// The null check skips pieces that were destroyed after the build.
		foreach (TilePiece piece in tilePieces)
			if (piece)
				piece.Restart ();
		// Must be set before Revive, which spawns the player at currentPattern.
		currentPattern = levelPatterns [0];
		Revive ();
	}

	public void TakeScore (int amount, bool save) {
		// With save false, the change stays in memory until the next Var.Save.
		Var.score -= amount;
		if (save)
			Var.Save ();
	}

	public static bool IsConnectedToInternet () {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
