/*
 * Drives the TopDollar slot with queued spin replies. It checks reel stops, paid wins, autospin
 * and the refusal to spin without credit, the offer-based bonus round, and the jackpot panel on a
 * progressive win. In the bonus test each entry of the replied bonus list is one offer. TryAgain
 * moves to the next offer, and TakeOffer ends the round with that entry's chips.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The spin of TopDollar and its pick bonus, whose win the machine adds to the balance with addChips.</summary>
	public class TopDollarTests
	{
		/// <summary>The symbol ids of the five rows that each reel shows, from the left reel.</summary>
		static int[][] Reels(TopDollar machine)
		{
			return machine.GetComponentsInChildren<SlotWheel_TopDollar>().OrderBy(w => w.Index)
				.Select(w => Enumerable.Range(1, 5).Select(row => w.GetTileByIndex(row).GetTileType()).ToArray()).ToArray();
		}

		/// <summary>
		/// Three reels of five rows, with red7 in the middle row of every reel.
		/// </summary>
		const string Matrix = "[['bar1','blank','red7','blank','bar2'],['bar3','blank','red7','blank','bar1'],['cherry','blank','red7','blank','x2']]";

		[Fact]
		public void TopDollarStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<TopDollar>("TOPDOLLAR");
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("TOPDOLLAR", "{matrix: " + Matrix + ", wins: [{odd: 4, line: [0,0,0]}], fchips: 1200, winProgressive: false, bonus: []}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			// The 300 bet is taken and the replied fchips of 1200 are added.
			Assert.Equal(chips - 300 + 1200, SlotScene.Chips);
			Assert.Equal("1200", SlotScene.WinText);
			int red7 = (int)TopDollarItemType.TDIT_RED7, blank = (int)TopDollarItemType.TDIT_BLANK;
			Assert.Equal(new[] { (int)TopDollarItemType.TDIT_BAR1, blank, red7, blank, (int)TopDollarItemType.TDIT_BAR2 }, Reels(machine)[0]);
			Assert.Equal(new[] { (int)TopDollarItemType.TDIT_CHERRY, blank, red7, blank, (int)TopDollarItemType.TDIT_X2 }, Reels(machine)[2]);

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void TopDollarBonusOffersEachRoundAndAddsTheTakenOfferToTheBalance()
		{
			var machine = SlotScene.Enter<TopDollar>("TOPDOLLAR");
			long chips = SlotScene.Chips;
			// The bonus symbol in the middle of reel 2 starts the round; the four replied offers
			// are x15, x140, x5 and x100 in order.
			SlotScene.NextSpin("TOPDOLLAR", "{matrix: [['bar1','blank','red7','blank','bar2'],['bar3','blank','red7','blank','bar1'],['cherry','blank','bonus','blank','x2']],"
				+ " wins: [], fchips: 0, winProgressive: false, bonus: [{symbols: ['5','10'], odd: 15, chips: 4500}, {symbols: ['2x','20','50'], odd: 140, chips: 42000},"
				+ " {symbols: ['5'], odd: 5, chips: 1500}, {symbols: ['100'], odd: 100, chips: 30000}]}");
			var bonus = machine.BonusMgr;

			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);
			Assert.True(UnityHost.RunUntil(() => bonus.OfferGroup.activeSelf, 60f));
			Assert.Equal("x15", bonus.CurOfferText.text);
			// Four offers with the first one showing leaves 3.
			Assert.Equal("3", bonus.OfferLeftText.text);
			UnityHost.StepSeconds(1f);
			// Refusing x15 moves on to x140, with 2 left.
			UnityHost.Click(bonus.TryAgainBtn.gameObject);
			Assert.True(UnityHost.RunUntil(() => bonus.CurOfferText.text == "x140", 60f));
			Assert.Equal("2", bonus.OfferLeftText.text);
			UnityHost.StepSeconds(1f);
			// Taking x140 ends the round with its 42000 chips, added after the 300 bet with no
			// further spin request.
			UnityHost.Click(bonus.TakeOfferBtn.gameObject);
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal("42000", bonus.WinChipsText.text);
			Assert.Equal(chips - 300 + 42000, SlotScene.Chips);
			Assert.Equal("42000", SlotScene.WinText);
		}

		[Fact]
		public void AProgressiveJackpotWinShowsTheSpinsWinOnTheJackpotPanel()
		{
			var machine = SlotScene.Enter<TopDollar>("TOPDOLLAR");
			var panel = GameObject.Find("Canvas/JackPotPanel").GetComponent<JackPotManager>();
			SlotScene.NextSpin("TOPDOLLAR", "{matrix: " + Matrix + ", wins: [{odd: 4, line: [0,0,0]}], fchips: 1200, winProgressive: true, bonus: []}");

			SlotScene.Spin(machine);

			// The panel shows the spin's fchips of 1200 with group separators.
			Assert.Equal("1,200", panel.WinLabel.text);
		}
	}
}
