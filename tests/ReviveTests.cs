/*
 * Starts level 2 with no taps so the runner falls into the gap, then checks what the revive screen
 * offers and does: revive by countdown, potion or ad, cancel, or skipping the level. Saves are
 * written to temporary files, and ad availability is forced with MakeAvailableForTest followed by
 * Refresh. Scene.Click presses a button at once, not at a scripted time.
 */
using System.IO;
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	/// <summary> Level 2 has a gap that a Runner falls into when nobody taps. </summary>
	public class ReviveTests {

		/// <summary>
		/// Spaces become tabs, so "int revivePotionCount 1" is written in the tab-separated form
		/// the save file reads back as "revivePotionCount\t0".
		/// </summary>
		static string SaveFile (string lines) {
			string path = Path.GetTempFileName ();
			File.WriteAllText (path, lines.Replace (' ', '\t'));
			return path;
		}

		/// <summary>
		/// Extra options are appended after the default four; by 6.6 the runner must be dead with
		/// the revive screen up.
		/// </summary>
		static Session Die (params string[] more) {
			string[] args = { "--level", "2", "--click", "play@1" };
			Session game = Game.Start (System.Linq.Enumerable.ToArray (System.Linq.Enumerable.Concat (args, more)));
			game.RunUntil (6.6f);
			Assert.Equal (GameOverType.Death, The.gameLogic.gameOverType);
			Assert.True (The.gameUI.reviveScreen.gameObject.activeSelf);
			return game;
		}

		[Fact]
		public void DeathOpensTheScreenWithADressedDummyAndItsCountdownRestarts () {
			Session game = Die ();
			Assert.Equal (ReviveScreen.Type.Revive, The.gameUI.reviveScreen.type);
			DummyPawn dummy = Object.FindObjectOfType<DummyPawn> ();
			Assert.Equal (The.player.headSkin.name, dummy.headSkin.name);
			Assert.Equal (The.player.legSkin.name, dummy.legSkin.name);
			// With no clicks the countdown ends by 14 in a restart: the screen is closed and the
			// player is alive on the Start pattern.
			game.RunUntil (14);
			Assert.False (The.gameUI.reviveScreen.gameObject.activeSelf);
			Assert.True (The.player.alive);
			Assert.Equal ("Start", The.gameLogic.currentPattern.name);
			Assert.Equal (GameMode.Gameplay, The.gameLogic.mode);
		}

		[Fact]
		public void PotionRevivesOnTheCurrentPatternAndIsSaved () {
			string save = SaveFile ("int revivePotionCount 1\n");
			// With one saved potion, the click at 7 revives on the Gap pattern at x 27, and the
			// count drops to 0 both in Var and in the file.
			Session game = Die ("--save", save, "--click", "revive-potion@7");
			game.RunUntil (10.5f);
			Assert.True (The.player.alive);
			Assert.Equal ("Gap", The.gameLogic.currentPattern.name);
			Assert.Equal (27, The.player.transform.position.x, 1);
			Assert.Equal (0, Var.revivePotionCount);
			Assert.Contains ("revivePotionCount\t0", File.ReadAllText (save));
		}

		[Fact]
		public void TheHiddenPotionButtonGivesNoRevive () {
			// Without a saved potion its button is hidden, so the click is logged and the runner
			// stays dead.
			Session game = Die ("--click", "revive-potion@7");
			game.RunUntil (10.5f);
			Assert.True (game.Printed ("click revive-potion: the button isn't shown"));
			Assert.False (The.player.alive);
			Assert.Equal (0, Var.revivePotionCount);
		}

		[Fact]
		public void CancelRestartsTheLevel () {
			Session game = Die ("--click", "revive-cancel@7");
			game.RunUntil (7.5f);
			Assert.False (The.gameUI.reviveScreen.gameObject.activeSelf);
			// Cancel restarts at x 3 on Start and counts one death in the level.
			Assert.Equal (3, The.player.transform.position.x, 1);
			Assert.Equal ("Start", The.gameLogic.currentPattern.name);
			Assert.Equal (1, Var.deathsInLevel);
		}

		[Fact]
		public void RepeatedDeathsOfferToSkipTheLevelAndAnAdSkipsIt () {
			// Two saved deaths plus this one turn the screen into SkipLevel; the ad moves play to
			// level 3 and resets the death count.
			Session game = Die ("--save", SaveFile ("int deathsInLevel 2\n"));
			Assert.Equal (ReviveScreen.Type.SkipLevel, The.gameUI.reviveScreen.type);
			Heyzap.HZIncentivizedAd.MakeAvailableForTest ();
			The.gameUI.reviveScreen.Refresh ();
			Scene.Click ("revive-ad");
			game.RunUntil (7.5f);
			Assert.Equal (3, Var.currentLevel);
			Assert.Equal (0, Var.deathsInLevel);
			Assert.True (The.player.alive);
		}

		[Fact]
		public void AdButtonGivesNothingWithoutAnAdAndRevivesWithOne () {
			Session game = Die ("--click", "revive-ad@7");
			game.RunUntil (8);
			Assert.False (The.player.alive);
			Assert.False (The.gameUI.reviveScreen.adReviveButton.gameObject.activeSelf);

			// A second session gets an ad: clicking revives on Gap and uses the ad up.
			game = Die ();
			Heyzap.HZIncentivizedAd.MakeAvailableForTest ();
			The.gameUI.reviveScreen.Refresh ();
			Scene.Click ("revive-ad");
			game.RunUntil (8.5f);
			Assert.True (The.player.alive);
			Assert.Equal ("Gap", The.gameLogic.currentPattern.name);
			Assert.False (Heyzap.HZIncentivizedAd.IsAvailable ());
		}

		[Fact]
		public void WithoutInternetTheAdButtonDoesNothing () {
			Session game = Die ();
			// With no connection the ad button still takes the click, but there is no revive and
			// the ad stays available.
			Application.internetReachability = NetworkReachability.NotReachable;
			Heyzap.HZIncentivizedAd.MakeAvailableForTest ();
			The.gameUI.reviveScreen.Refresh ();
			Assert.True (Scene.Click ("revive-ad"));
			game.RunUntil (8);
			// Reachability is restored before the assertions, so a failing assert doesn't leave
			// later tests without a connection.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Assert.False (The.player.alive);
			Assert.True (Heyzap.HZIncentivizedAd.IsAvailable ());
		}
	}
}
