/*
 * Spins classic machines through the DoubleDiamond component with scripted game-server replies and
 * checks the reels, chips, win text, pay table, level bonus and jackpot meter. Each reply's matrix
 * holds one array per reel, listing its five symbols from the top; the expected chips are the bet
 * taken away and the reply's fchips added. Auto-spin and the refusal without credit run through
 * the fixture's helpers after a normal spin.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The spin of the machines of the first group, each in a scene built by the fixture, against the game-server stand-in.</summary>
	public class ClassicSlotTests
	{
		/// <summary>The symbol ids that each reel shows from the top, first the rows of the result.</summary>
		static int[] Reel(SlotWheel wheel, int rows) { return wheel.items.Take(rows).Select(t => t.GetTileType()).ToArray(); }

		[Fact]
		public void DoubleDiamondStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			long chips = SlotScene.Chips;
			// Three reels of five symbols; red7 in the fourth row of each gives the win at odd 20,
			// and 20 times the 300 bet is the 6000 in fchips.
			SlotScene.NextSpin("DOUBLEDIAMONDS", @"{matrix: [[""blank"",""bar1"",""blank"",""red7"",""blank""],
				[""blank"",""bar2"",""blank"",""red7"",""blank""], [""blank"",""bar3"",""blank"",""red7"",""blank""]],
				wins: [{odd: 20, line: [0, 0, 0]}], fchips: 6000, winProgressive: false}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 6000, SlotScene.Chips);
			Assert.Equal("6000", SlotScene.WinText);
			int blank = (int)DoubleDiamondItemType.DDIT_BLANK, red7 = (int)DoubleDiamondItemType.DDIT_RED7;
			// Wheels are put in idx order so that wheels[0] and wheels[2] match the first and
			// third arrays of the reply.
			var wheels = machine.GetComponentsInChildren<SlotWheel>().OrderBy(w => w.idx).ToArray();
			Assert.Equal(new[] { blank, (int)DoubleDiamondItemType.DDIT_BAR1, blank, red7, blank }, Reel(wheels[0], 5));
			Assert.Equal(new[] { blank, (int)DoubleDiamondItemType.DDIT_BAR3, blank, red7, blank }, Reel(wheels[2], 5));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void ThePayTableOpensWithTheSlotsPictureAndCloses()
		{
			SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			// Transform.Find is used for InfoPanel because it also reaches inactive children,
			// which GameObject.Find does not; the panel is inactive until the bet-info button is
			// clicked.
			var payTable = GameObject.Find("PopupCanvas").transform.Find("InfoPanel").GetComponent<PlayTableManager>();

			UnityHost.Click(GameObject.Find("Canvas/Bot/BetInfoBtn"));
			Assert.True(payTable.gameObject.activeSelf);
			Assert.True(UnityHost.RunUntil(() => payTable.PlayTableImage.sprite != null));

			// The panel is active now, so GameObject.Find can reach its close button by path.
			UnityHost.Click(GameObject.Find("PopupCanvas/InfoPanel/Window/BtnClose"));
			Assert.False(payTable.gameObject.activeSelf);
		}

		[Fact]
		public void ALosingSpinThatLevelsUpShowsTheLevelBonusInThePlayerBar()
		{
			var machine = SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			long chips = SlotScene.Chips;
			// Four clicks raise the bet from 300 to 6000, as the expected chips below show.
			for (int i = 0; i < 4; i++) UnityHost.Click(GameObject.Find("Canvas/Bot/BetPlusBtn"));
			SlotScene.NextSpin("DOUBLEDIAMONDS", @"{matrix: [[""blank"",""bar1"",""blank"",""red7"",""blank""],
				[""blank"",""bar2"",""blank"",""bar1"",""blank""], [""blank"",""red7"",""blank"",""bar3"",""blank""]], wins: [], fchips: 0}");

			SlotScene.Spin(machine);

			// The reply has no wins, so the only gain is the 20,000 level-up bonus: chips less
			// 6000 plus 20000.
			Assert.Equal("20,000", PlayerDataManager.Instance.LevelUpBonusText.text);
			Assert.Equal(chips - 6000 + 20000, SlotScene.Chips);
			Assert.True(UnityHost.RunUntil(() => PlayerDataManager.Instance.ChipsText.text == (chips - 6000 + 20000).ToString("#,##0")));
		}

		[Fact]
		public void TheJackpotPanelShowsTheServersJackpotAndReadsItAgainWhenAWinRestartsIt()
		{
			var machine = SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			var panel = GameObject.Find("Canvas/JackPotPanel").GetComponent<JackPotManager>();
			// Reads the jackpot label as a number by dropping commas; the leading "0" lets an
			// empty label read as 0.
			System.Func<long> meter = () => long.Parse("0" + panel.JackPotLabel.text.Replace(",", ""));
			Assert.True(UnityHost.RunUntil(() => meter() >= 5000000));
			// The meter is left to run for 10 s so that it has settled at a value before the spin.
			UnityHost.StepSeconds(10f);
			long before = meter();
			SlotScene.NextSpin("DOUBLEDIAMONDS", @"{matrix: [[""blank"",""bar1"",""blank"",""red7"",""blank""],
				[""blank"",""bar2"",""blank"",""red7"",""blank""], [""blank"",""bar3"",""blank"",""red7"",""blank""]],
				wins: [{odd: 2, line: [0, 0, 0]}], fchips: 600, winProgressive: true}");

			SlotScene.Spin(machine);

			// The reply's winProgressive flag makes the panel read the jackpot again, so the meter
			// falls below its value before the spin.
			Assert.True(UnityHost.RunUntil(() => meter() < before));
		}

		/// <summary>
		/// The classic games that DoubleDiamond plays by SlotID, each with its own symbol table and
		/// expect-win strategy: its top symbol (the one its strategy watches, where it has one) on three
		/// rows of every reel stops where the reply puts it, as do the blanks, written either way.
		/// </summary>
		[Theory]
		[InlineData("TRIPLEDOUBLEDIAMONDS", "td", (int)TripleDiamondItemType.TDIT_TRIPLEDIAMOND, (int)TripleDiamondItemType.TDIT_BLANK)]
		[InlineData("WILDREDSEVENS", "r7", (int)FuFuFuItemType.WRIT_R7, (int)FuFuFuItemType.WRIT_BLANK)]
		[InlineData("DOUBLEGOLD", "mb", (int)DoubleGoldItemType.IT_MB, (int)DoubleGoldItemType.IT_BLANK)]
		[InlineData("TRIPLEREDHOTSEVENS", "tl", (int)TripleRedHotSevensItemType.IT_TL, (int)TripleRedHotSevensItemType.IT_BLANK)]
		[InlineData("REDWHITEBLUE", "r7", (int)RedWhiteBlueItemType.RWBIT_R7, (int)RedWhiteBlueItemType.RWBIT_BLANK)]
		[InlineData("FIVETIMEMADNESS", "x5", (int)FiveTimeMadnessItemType.FTMIT_X5, (int)FiveTimeMadnessItemType.FTMIT_BLANK)]
		[InlineData("FUFUFU", "r7", (int)FuFuFuItemType.WRIT_R7, (int)FuFuFuItemType.WRIT_BLANK)]
		public void ClassicGameStopsOnTheRepliedReels(string slotId, string symbol, int symbolId, int blank)
		{
			// Each SlotID is played by the DoubleDiamond component with that game's own symbol
			// table.
			var machine = SlotScene.Enter<DoubleDiamond>(slotId);
			long chips = SlotScene.Chips;
			// For "td" this gives ["~~","td","td","td","blank"]; the "~~" at the top is expected
			// to stop as a blank, like the written "blank".
			string reel = "[\"~~\",\"" + symbol + "\",\"" + symbol + "\",\"" + symbol + "\",\"blank\"]";
			// Odd 40 on the 300 bet gives the 12000 in fchips.
			SlotScene.NextSpin(slotId, "{matrix: [" + reel + "," + reel + "," + reel + "], wins: [{odd: 40, line: [0, 0, 0]}], fchips: 12000}");

			SlotScene.Spin(machine);

			Assert.Equal(chips - 300 + 12000, SlotScene.Chips);
			Assert.Equal("12000", SlotScene.WinText);
			foreach (var wheel in machine.GetComponentsInChildren<SlotWheel>())
				Assert.Equal(new[] { blank, symbolId, symbolId, symbolId, blank }, Reel(wheel, 5));
		}
	}
}
