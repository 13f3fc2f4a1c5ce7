/*
 * Builds DavinciDiamond replies from JSON fragments, one step per board state, and checks the
 * board each column shows after a spin. A spin's steps run in order: a line win clears cells, and
 * the next step's drops fall into them; a free-spin award in a step is followed by the reply's
 * bonusSpins. Board reads the columns in idx order and each column's three tiles from the top, so
 * it can be compared with a column array of the reply.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>DavinciDiamond's spin, its cascades and free spins, in a scene built by the fixture, against the game-server stand-in.</summary>
	public class DavinciDiamondTests
	{
		const string Slot = "DAVINCIDIAMOND";

		/// <summary>The symbol ids that each column shows from the top.</summary>
		static int[][] Board(DavinciDiamond machine)
		{
			return machine.GetComponentsInChildren<SlotWheel_Davinci>().OrderBy(w => w.idx)
				.Select(w => Enumerable.Range(0, 3).Select(i => w.GetTileByIdx(i).GetTileType()).ToArray()).ToArray();
		}

		static int[] Column(params DavinciDiamondItemType[] symbols) { return symbols.Select(s => (int)s).ToArray(); }

		/// <summary>One step of a spin: the board, its line wins and chips, the symbols dropped into it, a free-spin award.</summary>
		static string Step(string matrix, long chips, string lineWins = "", string drops = "[],[],[],[],[]", string freespin = "{count: 0, matrix: []}")
		{
			// E.g. Step(Board1, 900) gives a matrix, empty lineWins, chips 900, drops
			// [[],[],[],[],[]], a free-spin count of 0 and an empty scatterMatrix; the default for
			// drops gets its outer brackets here.
			return "{matrix: " + matrix + ", lineWins: [" + lineWins + "], chips: " + chips + ", drops: [" + drops + "], freespin: " + freespin + ", scatterMatrix: []}";
		}

		static string Spin(long chips, params string[] steps) { return "{chips: " + chips + ", spinResults: [" + string.Join(",", steps) + "]}"; }

		/// <summary>
		/// Five columns, each listed from the top with three symbols.
		/// </summary>
		const string Board1 = @"[[""m1"",""f4"",""f5""], [""m2"",""f4"",""f6""], [""m3"",""f4"",""f7""], [""lg"",""f5"",""f6""], [""wd"",""f6"",""f7""]]";

		[Fact]
		public void DavinciDiamondDropsTheRepliedBoardCascadesPaysAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<DavinciDiamond>(Slot);
			long chips = SlotScene.Chips;
			// f4 across the middle row of three columns wins; those cells vanish and one symbol drops into each column.
			string win = Step(Board1, 900, "{odd: 60, line: [1,1,1,1,1,3]}");
			// Each of the first three columns loses its middle f4: the top symbol moves down into
			// it and the dropped symbol lands on top, e.g. [m1,f4,f5] becomes [m2,m1,f5]; the last
			// two columns are unchanged.
			string cascade = Step(@"[[""m2"",""m1"",""f5""], [""m3"",""m2"",""f6""], [""lg"",""m3"",""f7""], [""lg"",""f5"",""f6""], [""wd"",""f6"",""f7""]]", 0,
				drops: @"[""m2""],[""m3""],[""lg""],[],[]");
			SlotScene.NextSpin(Slot, "{firstSpin: " + Spin(900, win, cascade) + ", bonusSpins: [], fchips: 900}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			// The 300 bet is taken and the 900 that the win step pays is added.
			Assert.Equal(chips - 300 + 900, SlotScene.Chips);
			Assert.Equal("900", SlotScene.WinText);
			var board = Board(machine);
			Assert.Equal(Column(DavinciDiamondItemType.DADIT_M2, DavinciDiamondItemType.DADIT_M1, DavinciDiamondItemType.DADIT_F5), board[0]);
			Assert.Equal(Column(DavinciDiamondItemType.DADIT_LG, DavinciDiamondItemType.DADIT_M3, DavinciDiamondItemType.DADIT_F7), board[2]);
			// The fifth column had no win and keeps Board1's wd, f6, f7.
			Assert.Equal(Column(DavinciDiamondItemType.DADIT_WD, DavinciDiamondItemType.DADIT_F6, DavinciDiamondItemType.DADIT_F7), board[4]);

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void DavinciDiamondPlaysTheFreeSpinsOfTheReplyThenGivesBackTheBoard()
		{
			var machine = SlotScene.Enter<DavinciDiamond>(Slot);
			long chips = SlotScene.Chips;
			// The first spin pays nothing and awards two free spins, which the reply's bonusSpins
			// then play.
			string award = Step(Board1, 0, freespin: "{count: 2, matrix: [[0,0,1],[0,0,0],[0,0,1],[0,0,0],[0,0,1]]}");
			string free1 = Step(@"[[""f7"",""f7"",""f7""], [""f6"",""f6"",""f6""], [""f5"",""f5"",""f5""], [""f4"",""f4"",""f4""], [""m1"",""m1"",""m1""]]", 0);
			string free2 = Step(@"[[""m3"",""f7"",""f7""], [""m3"",""f6"",""f6""], [""m3"",""f5"",""f5""], [""f4"",""f4"",""f4""], [""m1"",""m1"",""m1""]]", 1200, "{odd: 80, line: [0,0,0,0,0,3]}");
			// Only the second free spin wins, so the 1200 total is the whole fchips of the reply.
			SlotScene.NextSpin(Slot, "{firstSpin: " + Spin(0, award) + ", bonusSpins: [" + Spin(0, free1) + "," + Spin(1200, free2) + "], fchips: 1200}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 1200, SlotScene.Chips);
			Assert.Equal("1200", SlotScene.WinText);
			// Both free spins have been played, and the total message shows their combined win.
			Assert.Equal("2/2 SPINS", machine.FreespinCount.text);
			Assert.Equal("Free Spins Total Win:1,200!", machine.FreespinMsgTextPro.text);
			// After the free spins the first column is Board1's first column again, the board from
			// before the award.
			Assert.Equal(Column(DavinciDiamondItemType.DADIT_M1, DavinciDiamondItemType.DADIT_F4, DavinciDiamondItemType.DADIT_F5), Board(machine)[0]);
		}
	}
}
