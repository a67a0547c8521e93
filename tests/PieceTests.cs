/*
 * Each test runs a level built around one kind of piece, advances to times set around the scripted
 * taps, and checks printed piece events with the pawn's state, jump type, velocity and position.
 * Printed is a substring match, so expected lines like "Gate x=2: closed" also fix how the piece
 * prints its x. Some tests find live objects with FindObjectOfType and call Land or Close directly
 * to force a state that timing alone would have to produce.
 */
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary> Level pieces in the levels play/ builds for them (3 and on), played with the start's input. </summary>
	public class PieceTests {

		[Fact]
		public void LedgesAreGrabbedClimbedAndJumpedFrom () {
			// The tap at 2.55 grabs the half-ledge (y 3.5 by 3.2), 4.6 and 5.3 climb to y 7.5, 9.5
			// to 11.5 grab the JumpUp ledge and jump to y 10, and 16 and 17 grab the JumpAway
			// ledge.
			Session game = Game.Start ("--level", "3", "--click", "play@1", "--tap", "up@2.55", "--tap", "up@4.6", "--tap", "up@5.3",
				"--tap", "up@9.5", "--tap", "up@10.5", "--tap", "up@11.5", "--tap", "up@16", "--tap", "up@17");
			game.RunUntil (3.2f);
			Assert.True (game.Printed ("ledge: grab Platform (half-ledge)"));
			Assert.Equal (3.5f, The.player.transform.position.y, 2);
			game.RunUntil (6.5f);
			Assert.Equal (7.5f, The.player.transform.position.y, 2);
			// Off the edge, then landing as the pawn's physics lands it: no longer in the air
			game.RunUntil (8.1f);
			// At 8.1 the pawn is off the edge; Land is called directly, so the test checks only
			// that landing turns InAir back into Running.
			Assert.Equal (Pawn.State.InAir, The.player.state);
			The.player.Land ();
			Assert.Equal (Pawn.State.Running, The.player.state);
			game.RunUntil (10.2f);
			Assert.True (game.Printed ("ledge: grab Ledge JumpUp"));
			game.RunUntil (12.5f);
			Assert.True (game.Printed ("jump: Up"));
			Assert.Equal (10f, The.player.transform.position.y, 2);
			game.RunUntil (17.4f);
			Assert.True (game.Printed ("ledge: grab Ledge JumpAway"));
			Assert.Equal (Pawn.JumpType.Ledge, The.player.jumpType);
			// A JumpAway throw must send the pawn left faster than 5 units per second and turn it
			// to face left.
			Assert.True (The.player.velocity.x < -5 && The.player.direction == Pawn.Direction.Left, "thrown away from the wall");
		}

		[Fact]
		public void TrampolinesBounceUpAndSideways () {
			// With no taps on level 4, the first trampoline has bounced the runner above y 4 by
			// 3.2, and by 6.15 a trampoline has thrown it sideways to negative x.
			Session game = Game.Start ("--level", "4", "--click", "play@1");
			game.RunUntil (3.2f);
			Assert.Equal (Pawn.JumpType.Trampoline, The.player.jumpType);
			Assert.True (The.player.transform.position.y > 4, "bounced high");
			game.RunUntil (6.15f);
			Assert.Equal (Pawn.JumpType.Trampoline, The.player.jumpType);
			Assert.True (The.player.velocity.x < -5, "thrown sideways");
		}

		[Fact]
		public void WallsStopAndBounce () {
			Session game = Game.Start ("--level", "5", "--click", "play@1");
			game.RunUntil (3.5f);
			Assert.True (game.Printed ("wall: bounce"));
			// After the bounce either a leftward velocity or being grounded is accepted.
			Assert.True (The.player.velocity.x < 0 || The.player.grounded);
			game.RunUntil (5);
			Assert.True (game.Printed ("wall: stop"));
			Assert.Equal (Pawn.State.Standing, The.player.state);
			// The stop wall leaves the pawn Standing with x rounding to 21.4.
			Assert.Equal (21.4f, The.player.transform.position.x, 1);
		}

		[Fact]
		public void CrumblingPlatformFallsAndSpikesKillThenRestartPutsThemBack () {
			// The revive-cancel at 7 restarts the level, so by 7.2 the test can check that
			// restarting restored the pieces that were used.
			Session game = Game.Start ("--level", "6", "--click", "play@1", "--click", "revive-cancel@7");
			game.RunUntil (5);
			// Each line is also the assert message, so a failure names the missing event.
			foreach (string line in new[] { "CrumblingPlatform x=11: crumbling", "CrumblingPlatform x=11: falling", "CrumblingPlatform x=11: crashed", "SpikePlatform x=25: spikes up" })
				Assert.True (game.Printed (line), line);
			Assert.Equal (Pawn.DeathType.Spikes, The.player.deathType);
			game.RunUntil (7.2f);
			CrumblingPlatform crumbling = Object.FindObjectOfType<CrumblingPlatform> ();
			// After the restart the crumbling platform must be active, with its collider on and no
			// longer crumbling.
			Assert.True (crumbling.gameObject.activeSelf && crumbling.boxCollider.enabled && !crumbling.crumbling);
			Assert.False (Object.FindObjectOfType<SpikePlatform> ().spiked);
			Assert.True (The.player.alive);
		}

		[Fact]
		public void SpikesRiseAsTheRunnerNearsAndLowerOnceItIsBelow () {
			// On level 15 the spikes are up by 3.2 and down by 4.5, with the runner alive and past
			// their x.
			Session game = Game.Start ("--level", "15", "--click", "play@1");
			game.RunUntil (3.2f);
			SpikePlatform spikes = Object.FindObjectOfType<SpikePlatform> ();
			Assert.True (spikes.spiked);
			game.RunUntil (4.5f);
			Assert.False (spikes.spiked);
			Assert.True (The.player.alive);
			Assert.True (The.player.transform.position.x > spikes.transform.position.x, "the runner passed under them");
		}

		[Fact]
		public void PressurePlateWorksGatesAndBlocks () {
			// Pressing the plate on level 7 closes the gate at x=2, opens the one at 14, starts
			// the block at 21, lowers the spikes at 50 and activates the trap; the block at 38
			// starts only by 7.
			Session game = Game.Start ("--level", "7", "--click", "play@1", "--click", "revive-cancel@9");
			game.RunUntil (3.2f);
			foreach (string line in new[] { "PressurePlate x=5: pressed", "Gate x=2: closed", "Gate x=14: open", "Block x=21: moving", "SpikePlatform x=50: spikes down" })
				Assert.True (game.Printed (line), line);
			Assert.True (Object.FindObjectOfType<Trap> ().activated);
			Assert.False (game.Printed ("Block x=38: moving"), "the sliding block waits for the player");
			game.RunUntil (7);
			Assert.True (game.Printed ("Block x=38: moving"));
			Assert.Equal (Pawn.DeathType.Spikes, The.player.deathType);
			game.RunUntil (9.1f);
			// After the revive-cancel at 9, the plate is released and the spike platform
			// deactivated by 9.1.
			Assert.False (Object.FindObjectOfType<PressurePlate> ().pressed);
			Assert.False (Object.FindObjectOfType<SpikePlatform> ().activated);

			// A closed gate blocks: in Boy mode, back from the plate to the gate it closed
			game = Game.Start ("--controls", "boy", "--level", "7", "--click", "play@1", "--hold", "right:1.5-2.1", "--hold", "left:2.5-5");
			game.RunUntil (5);
			Assert.True (Object.FindObjectOfType<PressurePlate> ().pressed);
			Assert.Equal (3.1f, The.player.transform.position.x, 1);

			// A gate closed again before its opening is done stays shut
			game = Game.Start ("--level", "7", "--click", "play@1");
			game.RunUntil (1.7f);
			// The test expects one gate to be mid-opening at 1.7; Find returns the first with open
			// set.
			Gate opening = System.Array.Find (Object.FindObjectsOfType<Gate> (), g => g.open);
			opening.Close ();
			game.RunUntil (2.5f);
			Assert.True (opening.boxCollider.enabled);
		}
	}
}
