/*
 * Builds the pattern prefabs and level assets in code. Each pattern is a prefab holding a Pattern
 * component, a start point at x 3 and an end point at its length and end height, filled with
 * ground by Ground, BlockOf and Tile. BuildPatterns collects the base patterns and then those from
 * the piece, trap and building helpers into one array. BuildLevels builds the environments once
 * and hands the same array to every level helper. Levels name their start and end patterns only by
 * these name strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Play {

	/// <summary> Pattern prefabs and Level assets: the game's level data, as the project's prefabs would hold it. </summary>
	public static partial class Scene {

		/// <summary>
		/// The end point sits at (length, endY) in the prefab's space, e.g. StepUp has length 24
		/// and endY 4, matching the top of its upper ground. The two variable-object lists start
		/// empty so that patterns without such objects still hold arrays, and difficulty defaults
		/// to 1.
		/// </summary>
		static Pattern NewPattern (string name, float length, float endY, int difficulty = 1) {
			GameObject go = NewPrefab (name);
			Pattern pattern = go.AddComponent<Pattern> ();
			pattern.startPoint = New ("StartPoint", go.transform, 3).transform;
			pattern.endPoint = New ("EndPoint", go.transform, length, endY).transform;
			pattern.environmentContent = new Pattern.EnvironmentContent ();
			pattern.VariableDifficultyObjects = new GameObject[0];
			pattern.VariableHelpfulObjects = new GameObject[0];
			pattern.difficulty = difficulty;
			return pattern;
		}

		/// <summary> A solid block from x0 to x1 with its top at top, and a row of 2-wide platforms on it. </summary>
		internal static Block Ground (Transform parent, float x0, float x1, float top, float height = 8) {
			// The block's top is 0.4 below the walking top, while each tile's box spans from top
			// down to top - 1, so tiles and block overlap by 0.6.
			Block block = BlockOf<Block> ("Block", parent, x0, x1, top - 0.4f, height);
			// Tile centers start one past x0 and step by 2, e.g. 0 to 24 gives twelve tiles at 1,
			// 3, …, 23. An odd-width span leaves its last unit bare, e.g. 0 to 3 gives one tile
			// covering 0 to 2.
			for (float x = x0 + 1; x < x1; x += 2)
				Tile<Platform> ("Platform", parent, x, top);
			return block;
		}

		/// <summary>
		/// The object sits at the box's center, so the box's top lands exactly on top. For Ground
		/// (0, 24, 0), the center is (12, -4.4) and the 24 by 8 box spans y -8.4 to -0.4. The front
		/// face is at z -2, the front of the 4-deep box.
		/// </summary>
		internal static T BlockOf<T> (string name, Transform parent, float x0, float x1, float top, float height) where T : Block {
			GameObject go = New (name, parent, (x0 + x1) / 2, top - height / 2);
			T block = go.AddComponent<T> ();
			block.boxCollider = Box (go, new Vector3 (x1 - x0, height, 4), Vector3.zero);
			block.frontFace = Model ("Front", go.transform, 0, 0, -2);
			return block;
		}

		/// <summary>
		/// The 2 by 1 box is centered 0.5 below the position, so its top is at top and its bottom
		/// at top - 1.
		/// </summary>
		internal static T Tile<T> (string name, Transform parent, float x, float top) where T : Platform {
			GameObject go = New (name, parent, x, top);
			T platform = go.AddComponent<T> ();
			platform.boxCollider = Box (go, new Vector3 (2, 1, 4), new Vector3 (0, -0.5f, 0));
			platform.anim = go.AddComponent<Animator> ();
			Model ("Mesh", go.transform);
			return platform;
		}

		/// <summary>
		/// The tile is a child at the origin of a new prefab with the same name, so the Platform
		/// component sits one level below the prefab root.
		/// </summary>
		static T PlatformPrefab<T> (string name) where T : Platform {
			GameObject go = NewPrefab (name);
			return Tile<T> (name, go.transform, 0, 0);
		}

		/// <summary>
		/// The camera target is 3 above the door's base, and the stairs run from z 2 at floor level
		/// to 3 up at z 8.
		/// </summary>
		static FinishDoor Door (Transform parent, float x, float top) {
			GameObject go = New ("FinishDoor", parent, x, top);
			FinishDoor door = go.AddComponent<FinishDoor> ();
			door.cameraTarget = New ("CameraTarget", go.transform, 0, 3).transform;
			door.stairsStart = New ("StairsStart", go.transform, 0, 0, 2).transform;
			door.stairsEnd = New ("StairsEnd", go.transform, 0, 3, 8).transform;
			door.anim = go.AddComponent<Animator> ();
			door.baseFilter = Model ("Base", go.transform).GetComponent<MeshFilter> ();
			door.doorFilter = Model ("Doors", go.transform).GetComponent<MeshFilter> ();
			door.stepsRenderer = Model ("Steps", go.transform);
			door.gradientRenderer = Model ("Gradient", go.transform);
			door.levelText = New ("LevelText", go.transform).AddComponent<Text> ();
			return door;
		}

		/// <summary>
		/// Patterns are added in a fixed order: the four base ones, then the piece, trap and
		/// building sets, then SpikesPast.
		/// </summary>
		static Pattern[] BuildPatterns () {
			List<Pattern> patterns = new List<Pattern> ();

			Pattern start = NewPattern ("Start", 24, 0);
			Ground (start.transform, 0, 24, 0);
			patterns.Add (start);

			Pattern stepUp = NewPattern ("StepUp", 24, 4);
			Ground (stepUp.transform, 0, 12, 0);
			Ground (stepUp.transform, 12, 24, 4, 12);
			patterns.Add (stepUp);

			Pattern gap = NewPattern ("Gap", 24, 0);
			Ground (gap.transform, 0, 8, 0);
			Ground (gap.transform, 14, 24, 0);
			patterns.Add (gap);

			Pattern end = NewPattern ("End", 24, 0);
			Ground (end.transform, 0, 24, 0);
			Door (end.transform, 12, 0);
			patterns.Add (end);

			PiecePatterns (patterns);
			TrapPatterns (patterns);
			BuildingPatterns (patterns);

			// Spikes on an upper floor that ends before them: they rise as the runner nears and lower once it has dropped below
			Pattern spikesPast = NewPattern ("SpikesPast", 48, -8);
			Ground (spikesPast.transform, 0, 16, 0);
			// A 2-wide block from x 26 to 28 carries the spike tile at 27 at height 0, past the
			// upper floor's end at 16, while the lower ground from 16 to 48 at -8 lies below it.
			BlockOf<Block> ("Block", spikesPast.transform, 26, 28, -0.4f, 2);
			SpikesAt (spikesPast.transform, 27, 0).activationRadius = 12;
			Ground (spikesPast.transform, 16, 48, -8);
			patterns.Add (spikesPast);
			return patterns.ToArray ();
		}

		static Level NewLevel (string name, FullEnvironment environment, string[] startPatterns, string endPattern) {
			Level level = Asset<Level> (name);
			level.progressionType = Level.ProgressionType.Manual;
			level.environment = environment;
			level.startPatterns = startPatterns;
			level.endPattern = endPattern;
			return level;
		}

		static Level[] BuildLevels () {
			// Levels index environments 0 to 3, so BuildEnvironments must return at least four.
			FullEnvironment[] environments = BuildEnvironments ();
			List<Level> levels = new List<Level> ();
			levels.Add (NewLevel ("Level 1", environments [0], new string[] { "Start", "StepUp" }, "End"));
			levels.Add (NewLevel ("Level 2", environments [1], new string[] { "Start", "Gap" }, "End"));
			PieceLevels (levels, environments);
			TrapLevels (levels, environments);
			BuildingLevels (levels, environments);
			levels.Add (NewLevel ("Spikes past", environments [3], new string[] { "SpikesPast" }, "End"));
			return levels.ToArray ();
		}
	}
}
