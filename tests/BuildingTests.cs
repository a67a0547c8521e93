/*
 * Tests start a game Session from command-line style arguments, jump between the levels play/
 * builds by setting Level.current, and check both the built scene and the lines the Session
 * prints. Small helpers find a level or pattern by name, read a number out of the last matching
 * output line, and pick a seed that fixes the potion chance roll.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary> Level building, potions, footsteps and tutorial signs, in the levels play/ builds for them (after the trap levels). </summary>
	public class BuildingTests {

		/// <summary> Builds the level of that name, as Level.current's setter does. </summary>
		static Level Goto (string name) {
			// First throws when no level has that name.
			Level level = The.gameLogic.levels.First (l => l.name == name);
			Level.current = level;
			return level;
		}

		static Pattern PatternOf (string name) {
			// Reads the patterns of the level built most recently.
			return The.gameLogic.levelPatterns.First (p => p.name == name);
		}

		/// <summary> The number in the last output line that starts with this text. </summary>
		static int Last (Session game, string text) {
			// For text "footstep sounds: " and the line "footstep sounds: 4 ...", the text after
			// the match is split at spaces, leaving "4". When no line matches, Last throws.
			string line = Game.Output [game].Last (l => l.Contains (text));
			return int.Parse (line.Substring (line.IndexOf (text) + text.Length).Split (' ') [0]);
		}

		/// <summary> A seed whose first Random.value does or doesn't pass the potion chance. </summary>
		static void SeedRoll (bool pass) {
			for (int seed = 1; ; seed++) {
				Random.InitState (seed);
				// Because < binds tighter than ==, this reads (roll < chance) == pass. The state
				// is reseeded afterwards, so the code's next Random.value is the roll tested here.
				if (Random.value * 100 < Var.revivePotionChance == pass) {
					Random.InitState (seed);
					return;
				}
			}
		}

		static bool Laid () {
			// The potion counts as laid when any potion in the Potion pattern is active.
			return PatternOf ("Potion").potions.Any (p => p.gameObject.activeSelf);
		}

		[Fact]
		public void PotionFollowsTheRulesIsPickedUpAndSaved () {
			string save = Path.GetTempFileName ();
			Session game = Game.Start ("--level", "1", "--save", save);
			game.Frame ();
			SeedRoll (true);
			Goto ("Potions");
			game.Frame ();
			// This is the first build, with too few runs since the last potion for one to be laid.
			Assert.False (Laid (), "two runs since the last potion, three needed");
			Assert.True (game.Printed ("potion rules: no potion: runs since the last one 2 (needs 3)"));
			SeedRoll (false);
			Goto ("Potions");
			// This time the runs rule is met, but the seeded roll fails.
			Assert.False (Laid (), "the chance roll failed");
			SeedRoll (true);
			Goto ("Potions");
			game.Frame ();
			Assert.True (Laid ());
			// Laying a potion resets the run count.
			Assert.Equal (0, Var.runsSinceRevivePotion);
			// The potion is at x=48, after two Puzzle patterns of 24 each.
			Assert.True (game.Printed ("potion in Potion x=48: lying"));
			The.gameLogic.Play ();
			game.RunUntil (Time.time + 8);
			Assert.Equal (1, Var.revivePotionCount);
			Assert.True (game.Printed ("potion in Potion x=48: picked up"));
			// The save file stores the count as the key, a tab and the value.
			Assert.Contains ("revivePotionCount\t1", File.ReadAllText (save));
			// The runs rule is met again, but the count is at its maximum, so even a passing roll
			// lays nothing.
			Var.runsSinceRevivePotion = 5;
			Var.revivePotionCount = Var.maxRevivePotions;
			SeedRoll (true);
			Goto ("Potions");
			Assert.False (Laid (), "no more than the most potions");
		}

		[Fact]
		public void FootstepsSoundAndRaiseDustAndTheTutorialShowsTheControlsGraphics () {
			Session game = Game.Start ("--level", "1", "--click", "play@1");
			game.RunUntil (1);
			// No steps happen before the play click at 1 second.
			Assert.Equal (0, Last (game, "footstep sounds: "));
			game.RunUntil (3.1f);
			Assert.True (Last (game, "footstep sounds: ") >= 4, "a sound a step");
			// Each footstep yields one sound, so the sound count matches the separately printed
			// footstep count.
			Assert.Equal (Last (game, "footstep sounds: "), Last (game, "footsteps: "));
			Goto ("Tutorial");
			game.Frame ();
			TutorialElement sign = Object.FindObjectOfType<TutorialElement> ();
			Assert.True (sign.oneTapGraphics.activeSelf && !sign.classicGraphics.activeSelf);
			Assert.True (game.Printed ("tutorial: one-tap graphics"));
			// The sign's graphics follow the controls mode at the next build.
			Var.controlsMode = ControlsMode.Boy;
			Goto ("Tutorial");
			game.Frame ();
			sign = Object.FindObjectOfType<TutorialElement> ();
			Assert.True (sign.classicGraphics.activeSelf && !sign.oneTapGraphics.activeSelf);
			Assert.True (game.Printed ("tutorial: classic graphics"));
		}

		[Fact]
		public void PatternsGrowVaryAndDressByTheSeedDifficultyAndEnvironment () {
			Session game = Game.Start ("--level", "1");
			game.Frame ();
			Level level = Goto ("Building");
			game.Frame ();
			// Seeds as GameLogic gives them: a seed per pattern, from the level number
			System.Random random = new System.Random (Var.currentLevel);
			int[] seeds = new int[3];
			for (int i = 0; i < 3; i++)
				seeds [i] = random.Next (1, 1000);

			Pattern extending = PatternOf ("Extending");
			// seed % 6 gives 0 to 5, and Max raises it to 2 to 5, matching the pattern's 2 to 5
			// middle pieces. For example, a seed of 601 gives 1, which becomes 2.
			int count = Mathf.Max (2, seeds [0] % 6);
			Assert.Equal (count, extending.middlePieces.Count);
			for (int i = 0; i < count; i++)
				Assert.Equal (8 + 8 * i, extending.middlePieces [i].transform.position.x, 2);
			Assert.Equal (8 + 8 * count, extending.endPiece.transform.position.x, 2);
			Assert.Equal (16 + 8 * count, PatternOf ("Variable").transform.position.x, 2);

			// Difficulty 2 of 5: 2 of 5 hard pieces kept, the others swapped for basic platforms; 3 of 5 helpful ones kept
			Pattern variable = PatternOf ("Variable");
			// Swapped hard pieces no longer count as non-null, so at difficulty 2 of 5 two remain
			// and three basic platforms replace the rest.
			Assert.Equal (2, variable.VariableDifficultyObjects.Count (o => o));
			Assert.Equal (3, variable.GetComponentsInChildren<Platform> ().Count (p => p.name.StartsWith ("BasicPlatform") && p.type == Platform.Type.Basic));
			Assert.Equal (3, variable.VariableHelpfulObjects.Count (o => o.activeSelf));
			Assert.True (game.Printed ("hard 2/5 kept"));

			SpawnRandomObjects spawner = PatternOf ("Props").GetComponentInChildren<SpawnRandomObjects> ();
			// This makes the same Next(0, 4) draw from the Props seed that the spawner makes.
			int pick = new System.Random (seeds [2]).Next (0, 4);
			Assert.Equal (new[] { pick }, Enumerable.Range (0, 4).Where (i => spawner.prefabList [i].activeSelf));
			// Props follows the 40-wide Variable, at 56+8*count; with 3 middle pieces that is
			// x=80.
			Assert.True (game.Printed ("random prop in Props x=" + (56 + 8 * count) + ": " + spawner.prefabList [pick].name));

			Pattern props = PatternOf ("Props");
			Assert.Equal (5, props.GetComponentsInChildren<Prop> ().Length);
			foreach (Prop prop in props.GetComponentsInChildren<Prop> ())
				Assert.StartsWith ("Palace ", prop.meshFilter.sharedMesh.name);
			Assert.True (props.environmentContent.palace.activeSelf);
			Assert.False (props.environmentContent.dungeon.activeSelf || props.environmentContent.ruins.activeSelf || props.environmentContent.temple.activeSelf);

			// The Variable pattern's 40 x 8 block: bricks in 6 rows across its front, with the environment's brick meshes
			Block block = variable.GetComponentInChildren<Block> ();
			MeshFilter[] bricks = block.GetComponentsInChildren<MeshFilter> (true).Where (f => f.name.EndsWith ("Brick")).ToArray ();
			// Rounding y to tenths groups the bricks into rows.
			Assert.Equal (6, bricks.Select (b => Mathf.RoundToInt (b.transform.position.y * 10)).Distinct ().Count ());
			Assert.True (bricks.Min (b => b.transform.position.x) <= variable.transform.position.x + 1 && bricks.Max (b => b.transform.position.x) >= variable.transform.position.x + 39);
			foreach (MeshFilter brick in bricks)
				Assert.Matches ("^Palace (whole|bigCorner|smallCorner|twoCorner)Brick$", brick.sharedMesh.name);

			// The hardest difficulty keeps every hard piece and no helpful one
			level.minDifficulty = level.maxDifficulty = 5;
			Goto ("Building");
			Assert.Equal (5, PatternOf ("Variable").VariableDifficultyObjects.Count (o => o && o.GetComponent<CrumblingPlatform> ()));
			Assert.Equal (0, PatternOf ("Variable").VariableHelpfulObjects.Count (o => o.activeSelf));

			// Content for some environments only, the dungeon's left unassigned
			The.gameLogic.GetPatternByName ("Props").environmentContent.dungeon = null;
			Goto ("Building");
			game.Frame ();
			Assert.True (PatternOf ("Props").environmentContent.palace.activeSelf);
		}

		[Fact]
		public void RandomLevelPicksPatternsOfItsDifficultyUpToItsLength () {
			Session game = Game.Start ("--level", "1");
			game.Frame ();
			Level level = Goto ("Random");
			game.Frame ();
			List<Pattern> patterns = The.gameLogic.levelPatterns;
			Assert.Equal ("Start", patterns [0].name);
			Assert.Equal ("End", patterns [patterns.Count - 1].name);
			// These are the patterns picked between Start and End.
			List<Pattern> picked = patterns.GetRange (1, patterns.Count - 2);
			Assert.NotEmpty (picked);
			Assert.All (picked, p => Assert.InRange (p.difficulty, 4, 5));
			// Built lengths, middle pieces included
			float beforeLastPick = patterns [patterns.Count - 2].transform.position.x;
			// Building stops once a pattern reaches the length: the last pick starts before 100
			// and End starts at or past it.
			Assert.True (beforeLastPick < level.length, "one more pattern was needed");
			Assert.True (patterns [patterns.Count - 1].transform.position.x >= level.length);
			Assert.True (game.Printed ("built: Random, Random level, difficulty 4-5, length 100"));
			foreach (Pattern pattern in picked.Where (p => p.name == "Props"))
				Assert.True (pattern.environmentContent.ruins.activeSelf);
		}
	}
}
