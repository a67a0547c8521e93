/*
 * Reports on level building, potions, tutorial signs and footsteps as watched output lines.
 * BuildingLines runs the per-call checks and hands off to Built when the first pattern in
 * GameLogic.levelPatterns is a different object from the last one reported. Built describes the
 * whole build and refills signs, which BuildingLines then reads on later calls. The fields keep
 * their state between calls: built marks the last reported build, and potionsLaid and stepSounds
 * are never cleared, so they gather across levels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Play {

	public partial class Session {

		Pattern built;
		readonly List<TutorialElement> signs = new List<TutorialElement> ();
		readonly HashSet<PotionItem> potionsLaid = new HashSet<PotionItem> ();
		readonly HashSet<GameObject> stepSounds = new HashSet<GameObject> ();

		/// <summary> Output lines for level building, potions, footsteps and tutorial elements. </summary>
		void BuildingLines (Player player) {
			GameLogic logic = The.gameLogic;
			// Comparing by reference means each build is described once, as long as building
			// yields a new first pattern object.
			if (logic.levelPatterns.Count > 0 && logic.levelPatterns [0] != built) {
				built = logic.levelPatterns [0];
				Built (logic);
			}
			foreach (Pattern pattern in logic.levelPatterns)
				foreach (PotionItem potion in pattern.potions)
					if (potion) {
						// Remembering every potion seen active is what separates the two inactive
						// cases below: one seen lying earlier reads "picked up", one never seen
						// active reads "not laid".
						if (potion.gameObject.activeSelf)
							potionsLaid.Add (potion);
						Watch ("potion in " + Key (pattern), potion.gameObject.activeSelf ? "lying" : potionsLaid.Contains (potion) ? "picked up" : "not laid");
					}
			// Signs are gathered by Built, so the list stays empty until a build has been
			// reported.
			foreach (TutorialElement sign in signs)
				if (sign)
					Watch ("tutorial", sign.oneTapGraphics.activeSelf ? "one-tap graphics" : sign.classicGraphics.activeSelf ? "classic graphics" : "no graphics");
			// A sound counts as a footstep when its source plays one of the footstep group's
			// clips.
			AudioClip[] steps = The.sounds.footsteps.clips;
			// The set holds GameObjects, so a sound object found on several calls counts once, and
			// the count keeps growing for the whole session.
			foreach (GameSound sound in Object.FindObjectsOfType<GameSound> ())
				if (sound.source && System.Array.IndexOf (steps, sound.source.clip) >= 0)
					stepSounds.Add (sound.gameObject);
			// The 0.0001 margin lets a time that falls just short of nextReport through float
			// rounding still report.
			if (Time.time + 0.0001f >= nextReport)
				Watch ("footstep sounds", stepSounds.Count.ToString ());
		}

		/// <summary>
		/// Adding the rounded world x tells repeated patterns apart, e.g. the two Puzzle patterns
		/// at x=0 and x=24, followed by "Potion x=48".
		/// </summary>
		static string Key (Pattern pattern) {
			return pattern.name + " x=" + Mathf.RoundToInt (pattern.transform.position.x);
		}

		/// <summary> What building made of a level, once per built level. </summary>
		void Built (GameLogic logic) {
			Level level = logic.currentLevel;
			string patterns = "";
			foreach (Pattern pattern in logic.levelPatterns)
				patterns += (patterns == "" ? "" : ", ") + pattern.name + " (" + pattern.difficulty + ", " + Mathf.RoundToInt (pattern.endPoint.position.x - pattern.transform.position.x) + ")";
			Watch ("built", level.name + ", " + level.progressionType + " level, difficulty " + level.minDifficulty + "-" + level.maxDifficulty
				+ (level.progressionType == Level.ProgressionType.Random ? ", length " + level.length : "") + ", environment " + The.world.environment.name + ", patterns (difficulty, length): " + patterns);
			// Clearing drops the previous level's signs before this level's signs are collected.
			signs.Clear ();
			int potions = 0;
			Dictionary<string, int> bricks = new Dictionary<string, int> ();
			foreach (Pattern pattern in logic.levelPatterns) {
				string key = Key (pattern);
				// Passing true includes inactive children, so signs whose graphics are both off
				// are still found.
				signs.AddRange (pattern.GetComponentsInChildren<TutorialElement> (true));
				potions += pattern.potions.Length;
				// Only extending patterns have a middle piece assigned.
				if (pattern.middlePiece)
					Watch ("middle pieces in " + key, pattern.middlePieces.Count + " (" + pattern.minMiddlePieceCount + "-" + pattern.maxMiddlePieceCount + " by the seed), end piece at x=" + Mathf.RoundToInt (pattern.endPiece.transform.position.x));
				if (pattern.VariableDifficultyObjects.Length + pattern.VariableHelpfulObjects.Length > 0) {
					string swapped = "";
					// A swapped platform is recognised by its "BasicPlatform" name prefix, so " 5
					// 7" in swapped prints as "5,7".
					foreach (Platform platform in pattern.GetComponentsInChildren<Platform> (true))
						if (platform.name.StartsWith ("BasicPlatform"))
							swapped += " " + Mathf.RoundToInt (platform.transform.position.x);
					Watch ("variable objects in " + key, "hard " + Kept (pattern.VariableDifficultyObjects) + " kept, swapped for basic at x=" + (swapped == "" ? "none" : swapped.Trim ().Replace (' ', ','))
						+ "; helpful " + Kept (pattern.VariableHelpfulObjects) + " kept");
				}
				foreach (SpawnRandomObjects spawner in pattern.GetComponentsInChildren<SpawnRandomObjects> (true))
					Watch ("random prop in " + key, spawner.prefabList [spawner.prefabIndex].name + " (" + spawner.prefabIndex + " of " + spawner.prefabList.Count + ")");
				string props = "";
				foreach (Prop prop in pattern.GetComponentsInChildren<Prop> (true))
					if (prop)
						props += (props == "" ? "" : ", ") + prop.type + "=" + (prop.meshFilter.sharedMesh ? prop.meshFilter.sharedMesh.name : "none");
				if (props != "")
					Watch ("props in " + key, props);
				Pattern.EnvironmentContent content = pattern.environmentContent;
				// The first active content is named in a fixed order: Dungeon, Palace, Ruins,
				// Temple. The && checks skip entries that are unassigned.
				if (content.dungeon || content.palace || content.ruins || content.temple)
					Watch ("environment content in " + key, content.dungeon && content.dungeon.activeSelf ? "Dungeon" : content.palace && content.palace.activeSelf ? "Palace" : content.ruins && content.ruins.activeSelf ? "Ruins" : content.temple && content.temple.activeSelf ? "Temple" : "none");
				foreach (MeshFilter filter in pattern.GetComponentsInChildren<MeshFilter> (true))
					if (filter.name.EndsWith ("Brick")) {
						int count;
						string mesh = filter.sharedMesh ? filter.sharedMesh.name : "no mesh";
						// When the mesh name is missing, TryGetValue leaves count at 0, so the
						// first brick of a mesh stores 1.
						bricks.TryGetValue (mesh, out count);
						bricks [mesh] = count + 1;
					}
			}
			string brickText = "";
			int total = 0;
			foreach (KeyValuePair<string, int> pair in bricks) {
				total += pair.Value;
				// With 10 of one mesh and 2 of another, the line reads "12 (10 A, 2 B)". With no
				// bricks it reads just "0".
				brickText += (brickText == "" ? " (" : ", ") + pair.Value + " " + pair.Key;
			}
			Watch ("bricks", total + brickText + (brickText == "" ? "" : ")"));
			// The rules are printed only when the level's patterns hold potion slots.
			if (potions > 0)
				Watch ("potion rules", Var.reviveSpawned ? "potion laid (runs since the last one back to 0)" : "no potion: runs since the last one " + Var.runsSinceRevivePotion + " (needs " + Var.revivePotionPeriod
					+ "), puzzle patterns " + logic.currentPuzzleAmount + " (needs > " + Var.reviveStartPosition + "), potions " + Var.revivePotionCount + " (max " + Var.maxRevivePotions + "), chance " + Var.revivePotionChance + "%");
		}

		/// <summary>
		/// Only entries that are non-null and active count as kept, but destroyed entries still
		/// count in the total. For example, 2 active out of 5 gives "2/5".
		/// </summary>
		static string Kept (GameObject[] objects) {
			int kept = 0;
			foreach (GameObject go in objects)
				if (go && go.activeSelf)
					kept++;
			return kept + "/" + objects.Length;
		}
	}
}
