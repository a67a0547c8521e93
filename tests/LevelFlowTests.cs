/*
 * Drives whole runs of level 1 through Game.Start and checks the player, the global level state
 * and the printed log at set times. Each Game.Start parses options into a Session, collects its
 * printed lines and starts it, and RunUntil then advances simulated seconds. Clicks and taps are
 * given as name@seconds and holds as key:from-to, so every assertion depends on those times
 * falling before its RunUntil checkpoint.
 */
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	public class LevelFlowTests {

		[Fact]
		public void RunnerTapsClimbTheStepAndLeaveByTheDoor () {
			// Taps at 4.6 and 5.3 climb the step, so by 6.5 the runner is running at y above 3.9.
			Session game = Game.Start ("--controls", "runner", "--level", "1", "--click", "play@1", "--tap", "up@4.6", "--tap", "up@5.3");
			game.RunUntil (6.5f);
			Assert.Equal (Pawn.State.Running, The.player.state);
			Assert.True (The.player.transform.position.y > 3.9f, "climbed onto the higher platform");
			// By 12 the door has opened and the exit has run, Var.currentLevel has moved to 2, and
			// the mode is back to Gameplay.
			game.RunUntil (12);
			Assert.True (game.Printed ("door: open"));
			Assert.True (game.Printed ("game over: Win"));
			Assert.True (game.Printed ("cutscene: True"), "the exit sequence ran");
			Assert.Equal (2, Var.currentLevel);
			Assert.Equal (GameMode.Gameplay, The.gameLogic.mode);
			Assert.Equal ("Level 2", The.gameLogic.currentLevel.name);
		}

		[Fact]
		public void BoyArrowAndJumpKeysDoTheSame () {
			// In boy mode, holding right from 1.5 to 9 with z taps at 4.8 and 5.6 is expected to
			// reach the same win by 12.
			Session game = Game.Start ("--controls", "boy", "--level", "1", "--click", "play@1", "--hold", "right:1.5-9", "--tap", "z@4.8", "--tap", "z@5.6");
			game.RunUntil (12);
			Assert.True (game.Printed ("game over: Win"));
			Assert.Equal (2, Var.currentLevel);
		}

		[Fact]
		public void BoyWithoutInputStandsStill () {
			Session game = Game.Start ("--controls", "boy", "--level", "1", "--click", "play@1");
			game.RunUntil (2);
			// The x is sampled at 2 and compared exactly at 5, so any drift at all without input
			// fails.
			float x = The.player.transform.position.x;
			game.RunUntil (5);
			Assert.Equal (x, The.player.transform.position.x);
			Assert.Equal (Pawn.State.Standing, The.player.state);
		}

		[Fact]
		public void TheStartRefusesUnknownNamesAndClicksOnlyWhatIsShown () {
			// Parse throws for an unknown click target and an unknown tap key.
			Assert.Throws<System.ArgumentException> (() => Session.Parse (new[] { "--click", "nothing@1" }));
			Assert.Throws<System.ArgumentException> (() => Session.Parse (new[] { "--tap", "q@1" }));
			Session game = Game.Start ("--level", "1", "--click", "play@1", "--click", "revive-cancel@3");
			game.RunUntil (3.5f);
			// revive-cancel is a known name but its button is hidden during play, so the click is
			// logged and ignored; x beyond 10 shows the run went on.
			Assert.True (game.Printed ("click revive-cancel: the button isn't shown"));
			Assert.True (The.player.transform.position.x > 10, "the level was not restarted");
		}

		[Fact]
		public void SettingLevelCurrentBuildsThatLevel () {
			Session game = Game.Start ("--level", "1");
			game.RunUntil (0.5f);
			// Assigning Level.current mid-run is enough: by 1 the level number is 2, the pattern
			// is Start and x rounds to 3.0.
			Level.current = The.gameLogic.levels [1];
			game.RunUntil (1);
			Assert.Equal (2, Var.currentLevel);
			Assert.Same (The.gameLogic.levels [1], Level.current);
			Assert.Equal ("Start", The.gameLogic.currentPattern.name);
			Assert.Equal (3, The.player.transform.position.x, 1);
		}
	}
}
