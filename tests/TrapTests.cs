/*
 * Plays the trap levels and level 1, checking printed events with their positions, camera type,
 * death types and the finish door's stair path. Some tests start a second session within the same
 * method to play the same level with different input.
 */
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary> Slicers, triggers, the finish door's exit and the sword, in the levels play/ builds for them (8 and on) and level 1. </summary>
	public class TrapTests {

		[Fact]
		public void SlicerSlicesWhenNearAndItsHitKills () {
			Session game = Game.Start ("--level", "8", "--click", "play@1");
			// At 2.6 the slicer is still idle with no slice counted; by 3.5 it has sliced once and
			// killed the runner at x 20.
			game.RunUntil (2.6f);
			Slicer slicer = Object.FindObjectOfType<Slicer> ();
			Assert.False (slicer.slicing, "still while the player is far");
			Assert.False (game.Printed ("slices: 1"));
			game.RunUntil (3.5f);
			foreach (string line in new[] { "Slicer x=20: slicing", "slices: 1", "death: Slicer" })
				Assert.True (game.Printed (line), line);
			Assert.Equal (Pawn.DeathType.Slicer, The.player.deathType);
			Assert.Equal (20, The.player.transform.position.x, 2);

			// Jumping over the blade: it slices on, and misses
			game = Game.Start ("--level", "8", "--click", "play@1", "--tap", "up@2.9");
			game.RunUntil (4.5f);
			Assert.True (game.Printed ("slices: 2"));
			Assert.True (The.player.alive);
			Assert.True (The.player.transform.position.x > 25);
		}

		[Fact]
		public void CameraLockTriggerPitfallTriggerAndPatternFloor () {
			Session game = Game.Start ("--level", "9", "--click", "play@1");
			game.RunUntil (3.5f);
			Assert.True (game.Printed ("trigger: CameraXLock x=20"));
			Assert.Equal (GameCamera.Type.XLock, The.gameCamera.type);
			Assert.True (The.player.transform.position.x > 22);
			// While the XLock holds, the runner passes 22 but the camera stays between 19 and
			// 21.5.
			Assert.InRange (The.gameCamera.transform.position.x, 19, 21.5f);
			game.RunUntil (5);
			Assert.True (game.Printed ("camera: Normal"), "released on leaving the trigger");
			// Once released, the camera is back within 2 of the player.
			Assert.InRange (The.gameCamera.transform.position.x - The.player.transform.position.x, -2, 2);
			game.RunUntil (7);
			Assert.True (game.Printed ("fell below FloorPit's floor y=-8.0"));
			Assert.Equal (Pawn.DeathType.Falling, The.player.deathType);
			// With no taps the runner dies on the floor at y -8, ending between -9 and -8.
			Assert.InRange (The.player.transform.position.y, -9, -8);

			// Over the first pit, into the second: its Pitfall trigger kills above the pit's bottom
			game = Game.Start ("--level", "9", "--click", "play@1", "--hold", "up:5.7-6");
			game.RunUntil (9.5f);
			Assert.True (game.Printed ("fell into the Pitfall trigger"));
			Assert.Equal (Pawn.DeathType.Falling, The.player.deathType);
			Assert.True (The.player.transform.position.y > -14 + 3, "killed on the way down");
		}

		[Fact]
		public void FinishDoorOpensInReachIsUsedAndTheExitClimbsItsStairs () {
			// The same taps as the level 1 flow test; the door is still shut at 6.9 and opens by
			// 7.1 with the player 14.8 away.
			Session game = Game.Start ("--level", "1", "--click", "play@1", "--tap", "up@4.6", "--tap", "up@5.3");
			game.RunUntil (6.9f);
			Assert.False (The.finishDoor.anim.GetBool ("Open"));
			game.RunUntil (7.1f);
			Assert.True (game.Printed ("door opened with the player 14.8 away"));
			game.RunUntil (8.3f);
			// The door is used at x 57.2, 2.8 short of the door, and that use sets the Win.
			Assert.True (game.Printed ("door used at x=57.2, door x=60.0"));
			Assert.Equal (GameOverType.Win, The.gameLogic.gameOverType);
			game.RunUntil (8.9f);
			Vector3 at = The.player.transform.position, start = The.finishDoor.stairsStart.position, end = The.finishDoor.stairsEnd.position;
			// At 8.9 the player must be inside the stair span, at least 0.1 from each end in y and
			// z.
			Assert.InRange (at.z, start.z + 0.1f, end.z - 0.1f);
			Assert.InRange (at.y, start.y + 0.1f, end.y - 0.1f);
			game.RunUntil (9.5f);
			Assert.Equal (end, The.player.transform.position);
			foreach (string line in new[] { "exit: walks to the door", "exit: into the doorway", "exit: foot of the stairs (60.0, 4.0, 2.0)", "exit: up the stairs", "exit: top of the stairs (60.0, 7.0, 8.0)" })
				Assert.True (game.Printed (line), line);
		}

		[Fact]
		public void SwordSlashKillsAGuardAndLandingDrawnGroundSlashes () {
			// Right from 1.5 to 2.7 closes in; the x tap at 3.2 draws the sword and slashes
			// Guard1; right again from 4 to 7 with a z jump at 4.9 lands with the sword drawn for
			// the ground slash on Guard2.
			Session game = Game.Start ("--controls", "boy", "--level", "10", "--click", "play@1",
				"--hold", "right:1.5-2.7", "--tap", "x@3.2", "--hold", "right:4-7", "--tap", "z@4.9");
			game.RunUntil (3.1f);
			Enemy guard1 = The.gameLogic.enemies.Find (e => e.name == "Guard1"), guard2 = The.gameLogic.enemies.Find (e => e.name == "Guard2");
			Assert.False (The.player.weaponDrawn);
			Assert.True (guard1.alive);
			game.RunUntil (3.6f);
			Assert.True (The.player.weaponDrawn);
			Assert.True (game.Printed ("sword: slash"));
			Assert.True (game.Printed ("enemy Guard1: dead Fight"));
			Assert.Equal (Pawn.DeathType.Fight, guard1.deathType);
			Assert.True (guard2.alive);
			game.RunUntil (6);
			Assert.True (game.Printed ("sword: ground slash"));
			Assert.True (game.Printed ("enemy Guard2: dead Fight"));
			Assert.True (The.player.alive);
		}
	}
}
