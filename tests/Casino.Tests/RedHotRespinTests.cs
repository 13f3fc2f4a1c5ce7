using System.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>RedHotRespin and FIVETIMERESPIN, which it plays by SlotID, with their respins, against the game-server stand-in.</summary>
	public class RedHotRespinTests
	{
		/// <summary>The symbol ids of each reel's result cells, by the row each tile stands in.</summary>
		static int[][] Reels(RedHotRespin machine)
		{
			// Rows 0 to 4 of each wheel's hit tiles, one for each cell of that reel's column in
			// the replied matrix.
			return machine.lines.Select(l => l.GetComponent<SlotWheel_Respin>())
				.Select(w => Enumerable.Range(0, 5).Select(row => w.GetHitTile(row).GetTileType()).ToArray()).ToArray();
		}

		static int[] Reel(params RedHotRespinItemType[] symbols) { return symbols.Select(s => (int)s).ToArray(); }

		const RedHotRespinItemType Blank = RedHotRespinItemType.RHRIT_BLANK, R7 = RedHotRespinItemType.RHRIT_R7;

		const string Sevens = @"[[""blank"",""r7"",""blank"",""3b"",""blank""], [""blank"",""r7"",""blank"",""2b"",""blank""], [""blank"",""r7"",""blank"",""1b"",""blank""]]";

		/// <summary>A spin with a respin symbol (2r) on the middle reel, which holds it, and the respin that brings sevens to the outer reels.</summary>
		const string RespinSpin = @"{matrix: [[""blank"",""3b"",""blank"",""1b"",""blank""], [""blank"",""2r"",""blank"",""r7"",""blank""],
			[""blank"",""2b"",""blank"",""1b"",""blank""]], wins: [], chips: 0, respin: {matrix: [[""blank"",""r7"",""blank"",""2x"",""blank""],
			[""blank"",""2r"",""blank"",""r7"",""blank""], [""blank"",""r7"",""blank"",""3b"",""blank""]], wins: [{odd: 4, line: [-1, -1, -1]}], chips: 1200}}";

		[Fact]
		public void RedHotRespinStopsOnTheRepliedReelsPaysAutoSpinsThroughARespinAndWantsCredit()
		{
			var machine = SlotScene.Enter<RedHotRespin>("REDHOTRESPIN");
			long chips = SlotScene.Chips;
			// The replied chips are the odd times the 300-chip bet: 2 × 300 = 600.
			SlotScene.NextSpin("REDHOTRESPIN", "{matrix: " + Sevens + ", wins: [{odd: 2, line: [-1, -1, -1]}], chips: 600, respin: null}");

			SlotScene.Spin(machine);

			// One request, since this reply brings no respin.
			Assert.Equal(1, SlotScene.SpinRequests);
			// The 300 bet is taken and the replied 600 added, so the balance rises by 300.
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			var reels = Reels(machine);
			Assert.Equal(Reel(Blank, R7, Blank, RedHotRespinItemType.RHRIT_3B, Blank), reels[0]);
			Assert.Equal(Reel(Blank, R7, Blank, RedHotRespinItemType.RHRIT_1B, Blank), reels[2]);

			// The first auto spin brings a respin, after which auto spin goes on.
			SlotScene.NextSpin("REDHOTRESPIN", RespinSpin);
			// Only the first of the two auto spins gets RespinSpin; any later spin gets what the
			// server draws.
			SlotScene.AutoSpin(machine, 2);
			// Checked last, since it drops the balance to 1 chip.
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void AStopPressedDuringAnAutoSpinThatBringsARespinEndsTheAutoSpinAfterTheRespin()
		{
			var machine = SlotScene.Enter<RedHotRespin>("REDHOTRESPIN");
			SlotScene.NextSpin("REDHOTRESPIN", RespinSpin);
			var spinButton = SlotScene.SpinButton;
			UnityHost.PointerDown(spinButton);
			// The button is released only once the machine has turned to AutoSpin.
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("AutoSpin")));
			UnityHost.PointerUp(spinButton);

			// The stop comes while the first auto spin's reply, with its respin, is in play.
			UnityHost.Click(GameObject.Find("Canvas/Bot/BtnAutoSpin"));

			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));
			// The respin is played out, and the auto spin ends with no second request.
			Assert.Equal(1, SlotScene.SpinRequests);
			// The win shown is the respin's 1200, not the first spin's 0.
			Assert.Equal("1200", SlotScene.WinText);
		}

		[Fact]
		public void RedHotRespinRespinsTheOuterReelsAndHoldsTheMiddleOne()
		{
			var machine = SlotScene.Enter<RedHotRespin>("REDHOTRESPIN");
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("REDHOTRESPIN", RespinSpin);

			SlotScene.Spin(machine);

			// The respin comes in the same reply, so it costs no request and no second bet.
			Assert.Equal(1, SlotScene.SpinRequests);
			// One bet of 300 is taken; the 1200 is the respin's chips, odd 4 × 300.
			Assert.Equal(chips - 300 + 1200, SlotScene.Chips);
			Assert.Equal("1200", SlotScene.WinText);
			var reels = Reels(machine);
			// The reply's 2x on reel 0 reads as RHRIT_2XP, and the held 2r on reel 1 reads as
			// RHRIT_2X.
			Assert.Equal(Reel(Blank, R7, Blank, RedHotRespinItemType.RHRIT_2XP, Blank), reels[0]);
			Assert.Equal(Reel(Blank, RedHotRespinItemType.RHRIT_2X, Blank, R7, Blank), reels[1]);
			Assert.Equal(Reel(Blank, R7, Blank, RedHotRespinItemType.RHRIT_3B, Blank), reels[2]);
		}

		[Fact]
		public void FiveTimeRespinPlaysEachRespinOfTheReplyAutoSpinsAndWantsCredit()
		{
			// FIVETIMERESPIN runs on the RedHotRespin component, so its reels hold
			// FiveXRespinItemType ids.
			var machine = SlotScene.Enter<RedHotRespin>("FIVETIMERESPIN");
			long chips = SlotScene.Chips;
			// Here respin is an array, and the reels end on its last matrix; 3000 is odd 10 × 300.
			SlotScene.NextSpin("FIVETIMERESPIN", @"{matrix: [[""blank"",""wild"",""blank"",""bar1"",""blank""], [""blank"",""wildr"",""blank"",""r7"",""blank""],
				[""blank"",""bar2"",""blank"",""bar1"",""blank""]], wins: [], chips: 0, respin: [
				{matrix: [[""blank"",""bar3"",""blank"",""bar1"",""blank""], [""blank"",""wildr"",""blank"",""r7"",""blank""], [""blank"",""bar2"",""blank"",""x3"",""blank""]], wins: [], chips: 0},
				{matrix: [[""blank"",""r7"",""blank"",""bar1"",""blank""], [""blank"",""wildr"",""blank"",""r7"",""blank""], [""blank"",""x5"",""blank"",""bar2"",""blank""]],
					wins: [{odd: 10, line: [-1, -1, -1]}], chips: 3000}]}");

			SlotScene.Spin(machine);

			// Both respins come in the one reply.
			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 3000, SlotScene.Chips);
			Assert.Equal("3000", SlotScene.WinText);
			int blank = (int)FiveXRespinItemType.FXRIT_BLANK;
			var reels = Reels(machine);
			Assert.Equal(new[] { blank, (int)FiveXRespinItemType.FXRIT_R7, blank, (int)FiveXRespinItemType.FXRIT_BAR1, blank }, reels[0]);
			Assert.Equal(new[] { blank, (int)FiveXRespinItemType.FXRIT_WILDR, blank, (int)FiveXRespinItemType.FXRIT_R7, blank }, reels[1]);
			Assert.Equal(new[] { blank, (int)FiveXRespinItemType.FXRIT_X5, blank, (int)FiveXRespinItemType.FXRIT_BAR2, blank }, reels[2]);

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}
	}
}
