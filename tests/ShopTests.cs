/*
 * Opens the shop from the menu at 1 second with a temporary save file, scripts page, slot and
 * button clicks, then checks gems held in Var.score, the unlocked skin lists, the save file and
 * what the player wears. The static save field keeps the path of the last file, so a test can
 * start a second session on it.
 */
using System.IO;
using System.Linq;
using Play;
using UnityEngine;
using Xunit;

namespace Tests {

	public class ShopTests {

		static string save;

		/// <summary>
		/// The array holds four fixed entries then a --click pair per click; two clicks give length
		/// 8, with the clicks at 5 and 7.
		/// </summary>
		static Session Shop (string saved, params string[] clicks) {
			save = Path.GetTempFileName ();
			File.WriteAllText (save, saved.Replace (' ', '\t'));
			string[] args = new string[clicks.Length * 2 + 4];
			args [0] = "--save";
			args [1] = save;
			args [2] = "--click";
			args [3] = "shop@1";
			for (int i = 0; i < clicks.Length; i++) {
				args [4 + i * 2] = "--click";
				args [5 + i * 2] = clicks [i];
			}
			return Game.Start (args);
		}

		[Fact]
		public void OpensOnTheHeadPageOfTheFirstTierWithTheShopCameraAndSwitchesPages () {
			// The camera's y is sampled at 1, before the shop opens, so the later check can
			// compare the shop's target against it.
			Session game = Shop ("", "page-Torso@3");
			game.RunUntil (1);
			float menuCameraY = The.gameCamera.finalTarget.y;
			game.RunUntil (2.9f);
			Assert.True (The.gameUI.shopOpen);
			Assert.Equal (SkinElement.Type.Head, The.gameUI.shopMenu.currentPage);
			Assert.Equal (0, The.gameUI.shopMenu.currentTierId);
			Assert.True (game.Printed ("slots: Turban=worn Helmet=locked Crown=locked"));
			Assert.True (The.gameCamera.finalTarget.y < menuCameraY - 3, "the camera took its shop offset");
			game.RunUntil (3.5f);
			Assert.Equal (SkinElement.Type.Torso, The.gameUI.shopMenu.currentPage);
			Assert.True (game.Printed ("slots: Vest=worn Armour=locked Robe=locked"));
		}

		[Fact]
		public void RandomButtonBuysAHighPriorityElementAndPutsItOn () {
			// One random buy takes 1000 down to 900; on the Torso page it unlocks Robe, saves it,
			// and puts it on by 4.
			Session game = Shop ("int score 1000\n", "page-Torso@2", "shop-random@3");
			game.RunUntil (3.1f);
			Assert.Equal (900, Var.score);
			Assert.Equal (new[] { "Robe" }, Var.unlockedTorsoSkins);
			Assert.Contains ("unlockedTorsoSkins\tRobe", File.ReadAllText (save));
			game.RunUntil (4);
			Assert.Equal ("Robe", The.player.torsoSkin.name);
		}

		[Fact]
		public void RandomButtonRefusesWithTooFewGems () {
			// 99 gems is one short of the 100 the buy above took, so nothing is spent or unlocked.
			Session game = Shop ("int score 99\n", "shop-random@2");
			game.RunUntil (2.5f);
			Assert.Equal (99, Var.score);
			Assert.Empty (Var.unlockedHeadSkins);
			Assert.True (game.Printed ("ui effects: NotEnoughGems"));
		}

		[Fact]
		public void TheGreyedRandomButtonTakesNoGems () {
			// Three clicks take only 250 of 5000, the button ends up non-interactable, and at
			// least one click is logged as hitting a hidden button.
			Session game = Shop ("int score 5000\n", "shop-random@2", "shop-random@3", "shop-random@4");
			game.RunUntil (4.5f);
			Assert.False (The.gameUI.shopMenu.randomButton.interactable);
			Assert.Equal (4750, Var.score);
			Assert.True (game.Printed ("click shop-random: the button isn't shown"));
		}

		[Fact]
		public void AnEmptyPlaceInATierIsPassedOverByTheRandomButton () {
			Session game = Shop ("int score 1000\n", "shop-random@2");
			SkinTier tier = The.gameLogic.skinTiers [0];
			// A null is inserted at the front of tier 0's heads before the click at 2; the buy
			// must skip it and unlock exactly one head.
			tier.heads = new SkinElement[] { null }.Concat (tier.heads).ToArray ();
			game.RunUntil (2.5f);
			Assert.Equal (900, Var.score);
			Assert.Single (Var.unlockedHeadSkins);
		}

		[Fact]
		public void UnlockedSlotsPutTheirElementOnAndLockedOnesDoNot () {
			// Armour is locked, so at 2.8 the Vest is still worn; Robe and Axe come from the save,
			// so their slots put them on by 6.
			Session game = Shop ("string unlockedTorsoSkins Robe\nstring unlockedWeapons Axe\n", "page-Torso@2", "slot-Armour@2.5", "slot-Robe@3", "page-Weapon@4", "slot-Axe@5");
			game.RunUntil (2.8f);
			Assert.Equal ("Vest", The.player.torsoSkin.name);
			game.RunUntil (6);
			Assert.Equal ("Robe", The.player.torsoSkin.name);
			Assert.Equal ("Axe", The.player.weapon.name);
		}

		[Fact]
		public void GemsForAnAdOnlyWithAnAd () {
			Session game = Shop ("int score 10\n", "shop-gems@2");
			game.RunUntil (2.5f);
			// With no ad available the gems button shows CantAd; once an ad is forced, a direct
			// click adds Var.shopGetGemsAmount.
			Assert.True (game.Printed ("ui effects: CantAd"));
			Heyzap.HZIncentivizedAd.MakeAvailableForTest ();
			Scene.Click ("shop-gems");
			game.RunUntil (4);
			Assert.Equal (10 + Var.shopGetGemsAmount, Var.score);
		}

		[Fact]
		public void WornSkinsAreSavedForTheNextStart () {
			// A head is bought on the opening page and legs on the Legs page; a new session on the
			// same save must wear both with the default Vest.
			Session game = Shop ("int score 1000\n", "shop-random@2", "page-Legs@3", "shop-random@3.5");
			game.RunUntil (5);
			string head = The.player.headSkin.name, legs = The.player.legSkin.name;
			Assert.NotEqual ("Turban", head);
			game = Game.Start ("--save", save);
			game.RunUntil (0.5f);
			Assert.Equal (head, The.player.headSkin.name);
			Assert.Equal (legs, The.player.legSkin.name);
			Assert.Equal ("Vest", The.player.torsoSkin.name);
		}
	}
}
