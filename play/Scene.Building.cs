using System.Collections.Generic;
using UnityEngine;

namespace Play {

	/// <summary> Patterns and levels that show level building, potions, footsteps and tutorial elements. </summary>
	public static partial class Scene {

		static Prop PropAt (Transform parent, Prop.Type type, float x, float y) {
			GameObject go = New (type.ToString (), parent, x, y, 2);
			Prop prop = go.AddComponent<Prop> ();
			prop.type = type;
			prop.meshFilter = go.AddComponent<MeshFilter> ();
			prop.meshRend = go.AddComponent<MeshRenderer> ();
			prop.interchangeableModels = new Prop.InterchangeableMesh[0];
			return prop;
		}

		static void BuildingPatterns (List<Pattern> patterns) {
			// Potions: two puzzle patterns open the way for a potion in the next one
			Pattern puzzle = NewPattern ("Puzzle", 24, 0);
			Ground (puzzle.transform, 0, 24, 0);
			puzzle.isPuzzle = true;
			patterns.Add (puzzle);
			Pattern potion = NewPattern ("Potion", 24, 0);
			Ground (potion.transform, 0, 24, 0);
			Model ("Potion", potion.transform, 12, 1.75f).gameObject.AddComponent<PotionItem> ();
			patterns.Add (potion);

			// A tutorial sign with graphics for each controls mode
			Pattern tutorial = NewPattern ("Tutorial", 24, 0);
			Ground (tutorial.transform, 0, 24, 0);
			TutorialElement sign = New ("TutorialElement", tutorial.transform, 12, 5).AddComponent<TutorialElement> ();
			sign.oneTapGraphics = Model ("OneTapGraphics", sign.transform).gameObject;
			sign.classicGraphics = Model ("ClassicGraphics", sign.transform).gameObject;
			patterns.Add (tutorial);

			// Difficulties 4-5 (no other pattern has them): the pool of the Random level.
			// A start piece, a middle piece repeated by the seed, an end piece that holds the end point
			Pattern extending = NewPattern ("Extending", 8, 0, 4);
			Ground (extending.transform, 0, 8, 0);
			extending.startPieceEndPoint = New ("StartPieceEnd", extending.transform, 8).transform;
			MiddlePiece middle = New ("MiddlePiece", extending.transform, 8).AddComponent<MiddlePiece> ();
			middle.VariableDifficultyObjects = middle.VariableHelpfulObjects = new GameObject[0];
			middle.middlePieceEnd = New ("MiddlePieceEnd", middle.transform, 8).transform;
			Ground (middle.transform, 0, 8, 0);
			extending.middlePiece = middle;
			extending.endPiece = New ("EndPiece", extending.transform, 16);
			Ground (extending.endPiece.transform, 0, 8, 0);
			extending.endPoint.SetParent (extending.endPiece.transform, false);
			extending.minMiddlePieceCount = 2;
			extending.maxMiddlePieceCount = 5;
			patterns.Add (extending);

			// Five crumbling platforms that the level's difficulty may swap for basic ones, five helpful ledges it may take away
			Pattern variable = NewPattern ("Variable", 40, 0, 5);
			BlockOf<Block> ("Block", variable.transform, 0, 40, -0.4f, 8);
			List<GameObject> hard = new List<GameObject> (), helpful = new List<GameObject> ();
			for (int x = 1; x < 40; x += 2) {
				if (x >= 5 && x <= 13)
					hard.Add (CrumblingAt (variable.transform, x, 0).gameObject);
				else
					Tile<Platform> ("Platform", variable.transform, x, 0);
			}
			for (int i = 0; i < 5; i++)
				helpful.Add (LedgeAt (variable.transform, 20 + 3 * i, 7, Pawn.Direction.Right, Ledge.Type.Platform).gameObject);
			variable.VariableDifficultyObjects = hard.ToArray ();
			variable.VariableHelpfulObjects = helpful.ToArray ();
			patterns.Add (variable);

			// One of four props by the seed, props that take the environment's meshes, content for each environment
			Pattern props = NewPattern ("Props", 24, 0, 4);
			Ground (props.transform, 0, 24, 0);
			SpawnRandomObjects spawner = New ("RandomProp", props.transform, 6, 0, 2).AddComponent<SpawnRandomObjects> ();
			foreach (string name in new string[] { "Barrel", "Crate", "Urn", "Statue" })
				spawner.prefabList.Add (Model (name, spawner.transform).gameObject);
			PropAt (props.transform, Prop.Type.Torch, 4, 4);
			PropAt (props.transform, Prop.Type.Window, 9, 6);
			PropAt (props.transform, Prop.Type.Debris, 13, 0);
			PropAt (props.transform, Prop.Type.Pillars, 17, 0);
			PropAt (props.transform, Prop.Type.Bricks, 21, 3);
			Pattern.EnvironmentContent content = props.environmentContent;
			content.dungeon = Model ("DungeonContent", props.transform, 12, 8, 3).gameObject;
			content.palace = Model ("PalaceContent", props.transform, 12, 8, 3).gameObject;
			content.ruins = Model ("RuinsContent", props.transform, 12, 8, 3).gameObject;
			content.temple = Model ("TempleContent", props.transform, 12, 8, 3).gameObject;
			patterns.Add (props);
		}

		static void BuildingLevels (List<Level> levels, FullEnvironment[] environments) {
			levels.Add (NewLevel ("Tutorial", environments [0], new string[] { "Tutorial" }, "End"));
			levels.Add (NewLevel ("Potions", environments [3], new string[] { "Puzzle", "Puzzle", "Potion" }, "End"));
			Level building = NewLevel ("Building", environments [1], new string[] { "Extending", "Variable", "Props" }, "End");
			building.minDifficulty = building.maxDifficulty = 2;
			levels.Add (building);
			Level random = NewLevel ("Random", environments [2], new string[] { "Start" }, "End");
			random.progressionType = Level.ProgressionType.Random;
			random.minDifficulty = 4;
			random.maxDifficulty = 5;
			random.length = 100;
			levels.Add (random);
		}
	}
}
