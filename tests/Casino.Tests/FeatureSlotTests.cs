/*
 * Each test enters a feature machine's scene, queues one canned reply for the next spin with
 * NextSpin, spins, and then checks the request count, the balance, the win text and the symbols
 * left on the reels. The replies are JSON-like strings with unquoted keys. Each matrix lists reels
 * of five symbols, and Rows reads five cells back from a wheel so the two can be compared. The
 * plain tests then auto-spin twice and expect the machine to refuse a spin without credit. The
 * feature tests instead press buttons themselves and poll with UnityHost.RunUntil until the
 * machine is Idle.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
	/// <summary>
	/// The spin of the machines with features (dice bonus, frozen wilds, nudges, respins, free spins),
	/// each in a scene built by the shared fixture, against the game-server stand-in.
	/// </summary>
	public class FeatureSlotTests
	{
		/// <summary>The symbol ids of the five result rows of a reel, the first at the tile index top.</summary>
		static int[] Rows(SlotWheelBase wheel, int top)
		{
			// Reads tiles top through top+4, so with top 1 it compares tiles 1 to 5 against the
			// reply's five cells of that reel. The tests pass 1 for FireRoll and FiveXSliding and
			// 0 for the others.
			return Enumerable.Range(top, 5).Select(i => wheel.GetTileByIndex(i).GetTileType()).ToArray();
		}

		/// <summary>Whether the player bar comes to show the balance of the reply.</summary>
		static bool ShowsBalance()
		{
			// The balance is formatted with thousands separators, so 10300 chips must appear as
			// "10,300". The text may update after the spin ends, so it is polled for up to 3
			// seconds rather than read once.
			return UnityHost.RunUntil(() => PlayerDataManager.Instance.ChipsText.text == SlotScene.Chips.ToString("#,##0"), 3f);
		}

		/// <summary>
		/// The balance is expected to drop by 300 and rise by the reply's fchips, and the reels
		/// must stop on the reply's matrix rather than on a random layout.
		/// </summary>
		[Fact]
		public void FireRollStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<FireRoll>("FIREROLL");
			long chips = SlotScene.Chips;
			// The one line win has odd 2 and the reply pays 600, which is odd times 300. The empty
			// diceResults keeps the dice bonus from starting.
			SlotScene.NextSpin("FIREROLL", @"{matrix: [[""blank"",""bar1"",""r7"",""x2"",""blank""], [""bar2"",""blank"",""r7"",""blank"",""bar3""],
				[""blank"",""x5"",""r7"",""blank"",""blank""]], wins: [{odd: 2, line: [0, 0, 0]}], fchips: 600, winProgressive: false,
				diceResults: {odd: 0, chips: 0, result: []}}");

			SlotScene.Spin(machine);

			// One request proves the spin was served by the queued reply alone.
			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			int blank = (int)FireRollItemType.FRIT_BLANK, r7 = (int)FireRollItemType.FRIT_R7;
			var wheels = machine.GetComponentsInChildren<SlotWheel_FireRoll>();
			// Reel 0 must show the reply's first reel in order: blank, bar1, r7, x2, blank.
			Assert.Equal(new[] { blank, (int)FireRollItemType.FRIT_BAR1, r7, (int)FireRollItemType.FRIT_X2, blank }, Rows(wheels[0], 1));
			Assert.Equal(new[] { blank, (int)FireRollItemType.FRIT_X5, r7, blank, blank }, Rows(wheels[2], 1));

			// Two auto spins are expected to use up the balance left after this spin, so the next
			// manual spin must be refused.
			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void FireRollRollsTheRepliedDiceAndPaysTheirBonus()
		{
			var machine = SlotScene.Enter<FireRoll>("FIREROLL");
			long chips = SlotScene.Chips;
			// Wins are empty, so the 1500 comes only from the dice. The bonus sits on the third
			// reel's middle row, and the two dice rounds carry odds 2 and 3 for a total odd of 5,
			// which pays 1500 at 300 per odd.
			SlotScene.NextSpin("FIREROLL", @"{matrix: [[""blank"",""bar1"",""blank"",""x2"",""blank""], [""bar2"",""blank"",""r7"",""blank"",""bar3""],
				[""blank"",""x5"",""bonus"",""blank"",""blank""]], wins: [], fchips: 1500, winProgressive: false,
				diceResults: {odd: 5, chips: 1500, result: [{dice1: ""2"", dice2: ""3"", odd: 2}, {dice1: ""6"", dice2: ""6"", odd: 3}]}}");
			var dice = machine.RollDiceMgr;

			// The spin button is pressed by hand because the dice rounds need further clicks
			// before the machine goes idle.
			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);
			for (int round = 0; round < 2; round++)
			{
				// Each round waits up to 30 seconds for the roll button to be both shown and
				// clickable. Clicking earlier would be ignored, and the loop would then fall a
				// round short.
				Assert.True(UnityHost.RunUntil(() => dice.NormalRollBtn.gameObject.activeInHierarchy && dice.NormalRollBtn.interactable, 30f));
				UnityHost.PointerDown(dice.NormalRollBtn.gameObject);
				UnityHost.PointerUp(dice.NormalRollBtn.gameObject);
			}
			// The wait only ends once the dice screen has closed and the win has been paid.
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));

			// CurRound counts the rounds played, which must equal the two results of the reply.
			// TotalBonusNum must match diceResults.chips.
			Assert.Equal(2, dice.CurRound);
			Assert.Equal(1500, dice.TotalBonusNum);
			Assert.False(dice.RollDiceCanvas.activeSelf);
			Assert.Equal(chips - 300 + 1500, SlotScene.Chips);
			Assert.Equal("1500", SlotScene.WinText);
			Assert.True(ShowsBalance());
		}

		[Fact]
		public void FrozenLandStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<FrozenLand>("FROZENLAND");
			long chips = SlotScene.Chips;
			// FrozenLand nests the matrix in firstSpin, and an empty respins list keeps the spin
			// to a single round. The line pays odd 2, or 600.
			SlotScene.NextSpin("FROZENLAND", @"{firstSpin: {matrix: [[""blank"",""bar1"",""blank"",""r7"",""blank""], [""b7"",""blank"",""bar2"",""blank"",""bar3""],
				[""blank"",""r7"",""blank"",""x2"",""blank""]], chips: 600, wins: [{odd: 2, line: [1, 1, 1]}], respins: []}, fchips: 600, winProgressive: false}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			int blank = (int)FrozenLandItemType.FLIT_BLANK;
			var wheels = machine.GetComponentsInChildren<SlotWheel_FrozenLand>();
			// FrozenLand wheels are read from tile 0, unlike FireRoll.
			Assert.Equal(new[] { blank, (int)FrozenLandItemType.FLIT_BAR1, blank, (int)FrozenLandItemType.FLIT_R7, blank }, Rows(wheels[0], 0));
			Assert.Equal(new[] { (int)FrozenLandItemType.FLIT_B7, blank, (int)FrozenLandItemType.FLIT_BAR2, blank, (int)FrozenLandItemType.FLIT_BAR3 }, Rows(wheels[1], 0));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		/// <summary>A wild on the middle row freezes its reel, the others respin from the reply until the respins run out.</summary>
		[Fact]
		public void FrozenLandFreezesTheWildReelsAndRespinsTheOthers()
		{
			var machine = SlotScene.Enter<FrozenLand>("FROZENLAND");
			long chips = SlotScene.Chips;
			// The first reel keeps the same cells in the first spin and both respins, while the
			// second and third change. The third reel is identical in both respins. Only the last
			// respin wins, with odd 4, so fchips is 1200.
			SlotScene.NextSpin("FROZENLAND", @"{firstSpin: {matrix: [[""blank"",""bar1"",""wild"",""r7"",""blank""], [""b7"",""blank"",""bar2"",""blank"",""bar3""],
				[""blank"",""r7"",""blank"",""bar1"",""blank""]], chips: 0, wins: [], respins: [
				{matrix: [[""blank"",""bar1"",""wild"",""r7"",""blank""], [""bar3"",""blank"",""bar1"",""blank"",""b7""], [""r7"",""blank"",""x2"",""blank"",""b7""]], chips: 0, wins: []},
				{matrix: [[""blank"",""bar1"",""wild"",""r7"",""blank""], [""blank"",""bar2"",""r7"",""bar1"",""blank""], [""r7"",""blank"",""x2"",""blank"",""b7""]], chips: 1200,
				wins: [{odd: 4, line: [0, 0, 0]}]}]}, fchips: 1200, winProgressive: false}");

			SlotScene.Spin(machine);

			// The respins come from the same reply, so there is still only one request.
			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 1200, SlotScene.Chips);
			Assert.Equal("1200", SlotScene.WinText);
			Assert.True(ShowsBalance());
			int blank = (int)FrozenLandItemType.FLIT_BLANK, r7 = (int)FrozenLandItemType.FLIT_R7, bar1 = (int)FrozenLandItemType.FLIT_BAR1, b7 = (int)FrozenLandItemType.FLIT_B7;
			var wheels = machine.GetComponentsInChildren<SlotWheel_FrozenLand>();
			// Each reel must end on the last respin's matrix.
			Assert.Equal(new[] { blank, bar1, (int)FrozenLandItemType.FLIT_WILD, r7, blank }, Rows(wheels[0], 0));
			Assert.Equal(new[] { blank, (int)FrozenLandItemType.FLIT_BAR2, r7, bar1, blank }, Rows(wheels[1], 0));
			Assert.Equal(new[] { r7, blank, (int)FrozenLandItemType.FLIT_X2, blank, b7 }, Rows(wheels[2], 0));
			// The frozen overlays of reels 0 and 2, whose cells stay the same through the last
			// respin, must stay on, and the overlay of the changing middle reel must be off.
			Assert.True(machine.FrozenWheelArray[0].gameObject.activeSelf && machine.FrozenWheelArray[2].gameObject.activeSelf);
			Assert.False(machine.FrozenWheelArray[1].gameObject.activeSelf);
		}

		[Fact]
		public void FiveXSlidingStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<FiveXSliding>("FIVEXSLIDING");
			long chips = SlotScene.Chips;
			// FiveXSliding sends no winProgressive, and it sends a total odd of 2 next to fchips.
			// The line of -1 entries pays 600.
			SlotScene.NextSpin("FIVEXSLIDING", @"{firstSpin: {matrix: [[""blank"",""x5"",""blank"",""bar3"",""blank""], [""wr"",""blank"",""x5"",""blank"",""x3""],
				[""blank"",""x1"",""blank"",""white7bar"",""blank""]], chips: 600, wins: [{odd: 2, line: [-1, -1, -1]}], respins: []}, fchips: 600, odd: 2}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			int blank = (int)FiveXSlidingItemType.FXSIT_BLANK, x5 = (int)FiveXSlidingItemType.FXSIT_X5;
			var wheels = machine.GetComponentsInChildren<SlotWheel_FiveXSliding>();
			// Tiles 1 to 5 of each wheel hold the reply's five cells.
			Assert.Equal(new[] { blank, x5, blank, (int)FiveXSlidingItemType.FXSIT_BAR3, blank }, Rows(wheels[0], 1));
			Assert.Equal(new[] { (int)FiveXSlidingItemType.FXSIT_WR, blank, x5, blank, (int)FiveXSlidingItemType.FXSIT_X3 }, Rows(wheels[1], 1));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		/// <summary>
		/// The reels land on originMatrix and a reel whose nudge symbol sits next to the middle row
		/// slides it there, showing matrix; then the outer reels respin on the reply's respin.
		/// </summary>
		[Fact]
		public void FiveXSlidingNudgesToTheMiddleRowAndRespinsTheOuterReels()
		{
			var machine = SlotScene.Enter<FiveXSliding>("FIVEXSLIDING");
			long chips = SlotScene.Chips;
			// originMatrix is where the reels first land and matrix is where they rest after the
			// nudge. Reel 1 is the same in both and in the respin. Only the respin wins, with odd
			// 3, so it pays 900.
			SlotScene.NextSpin("FIVEXSLIDING", @"{firstSpin: {originMatrix: [[""blank"",""red7"",""blank"",""x5"",""blank""], [""blank"",""x5"",""blank"",""x3"",""blank""],
				[""blank"",""x1"",""blank"",""red7"",""blank""]], matrix: [[""bar2"",""blank"",""red7"",""blank"",""x5""], [""blank"",""x5"",""blank"",""x3"",""blank""],
				[""x1"",""blank"",""red7"",""blank"",""bar1""]], chips: 0, wins: [], respins: [{matrix: [[""blank"",""x3"",""blank"",""red7"",""blank""],
				[""blank"",""x5"",""blank"",""x3"",""blank""], [""x5"",""blank"",""wr"",""blank"",""x1""]], chips: 900, wins: [{odd: 3, line: [0, 0, 0]}]}]}, fchips: 900, odd: 3}");
			var wheels = machine.GetComponentsInChildren<SlotWheel_FiveXSliding>();
			int blank = (int)FiveXSlidingItemType.FXSIT_BLANK, red7 = (int)FiveXSlidingItemType.FXSIT_R7, x5 = (int)FiveXSlidingItemType.FXSIT_X5;

			// The spin is driven by hand so the intermediate layouts can be watched while the spin
			// is still running.
			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);
			// The first wait catches reel 0 on its originMatrix cells, before any nudge moves it.
			Assert.True(UnityHost.RunUntil(() => Rows(wheels[0], 1).SequenceEqual(new[] { blank, red7, blank, x5, blank }), 30f));
			// The second wait catches both outer reels on their nudged matrix cells at the same
			// time.
			Assert.True(UnityHost.RunUntil(() => Rows(wheels[0], 1).SequenceEqual(new[] { (int)FiveXSlidingItemType.FXSIT_BAR2, blank, red7, blank, x5 })
				&& Rows(wheels[2], 1).SequenceEqual(new[] { (int)FiveXSlidingItemType.FXSIT_X1, blank, red7, blank, (int)FiveXSlidingItemType.FXSIT_BAR1 }), 30f));
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 900, SlotScene.Chips);
			Assert.Equal("900", SlotScene.WinText);
			Assert.True(ShowsBalance());
			// After the respin, all three reels show the respin's matrix, so the middle reel's
			// unchanged cells are read again here.
			Assert.Equal(new[] { blank, (int)FiveXSlidingItemType.FXSIT_X3, blank, red7, blank }, Rows(wheels[0], 1));
			Assert.Equal(new[] { blank, x5, blank, (int)FiveXSlidingItemType.FXSIT_X3, blank }, Rows(wheels[1], 1));
			Assert.Equal(new[] { x5, blank, (int)FiveXSlidingItemType.FXSIT_WR, blank, (int)FiveXSlidingItemType.FXSIT_X1 }, Rows(wheels[2], 1));
		}

		[Fact]
		public void RapidFireSevensStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<RapidFireSevens>("RAPIDFIRESEVENS");
			long chips = SlotScene.Chips;
			// The wins entry is placed at the first spin's level here, and progressivePrize 0
			// keeps the jackpot out of the payout.
			SlotScene.NextSpin("RAPIDFIRESEVENS", @"{firstSpin: {matrix: [[""blank"",""bar1"",""blank"",""r7"",""blank""], [""bar2"",""blank"",""bar1"",""blank"",""x2""],
				[""blank"",""wd"",""blank"",""bar3"",""blank""]], wins: [{odd: 2, line: [-1, 0, -1]}], fchips: 600, chips: 600, winProgressive: false},
				freeSpins: [], fchips: 600, winProgressive: false, progressivePrize: 0}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			int blank = (int)RapidFireSevensItemType.RFSIT_BLANK, bar1 = (int)RapidFireSevensItemType.RFSIT_BAR1;
			var wheels = machine.GetComponentsInChildren<SlotWheel_RapidFireSevens>();
			// RapidFireSevens wheels are read from tile 0.
			Assert.Equal(new[] { blank, bar1, blank, (int)RapidFireSevensItemType.RFSIT_RED7, blank }, Rows(wheels[0], 0));
			Assert.Equal(new[] { (int)RapidFireSevensItemType.RFSIT_BAR2, blank, bar1, blank, (int)RapidFireSevensItemType.RFSIT_2X }, Rows(wheels[1], 0));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		/// <summary>The bonus on the third reel lights up and the reply's free spins play out on the reels, their wins added up.</summary>
		[Fact]
		public void RapidFireSevensPlaysTheRepliedFreeSpinsAfterTheBonus()
		{
			var machine = SlotScene.Enter<RapidFireSevens>("RAPIDFIRESEVENS");
			long chips = SlotScene.Chips;
			// The bonus sits on the third reel's middle row of the first spin, which pays nothing.
			// The two free spins pay 600 and 900, which add up to the top-level fchips of 1500.
			SlotScene.NextSpin("RAPIDFIRESEVENS", @"{firstSpin: {matrix: [[""blank"",""bar1"",""blank"",""r7"",""blank""], [""bar2"",""blank"",""bar1"",""blank"",""x2""],
				[""blank"",""wd"",""bonus"",""bar3"",""blank""]], wins: [], fchips: 0, chips: 0, winProgressive: false}, freeSpins: [
				{matrix: [[""blank"",""r7"",""blank"",""r7"",""blank""], [""blank"",""r7"",""blank"",""bar1"",""blank""], [""blank"",""r7"",""blank"",""bar3"",""blank""]],
				wins: [{odd: 2, line: [-1, -1, -1]}], fchips: 600, chips: 600, winProgressive: false},
				{matrix: [[""bar3"",""blank"",""bar3"",""blank"",""bar2""], [""bar1"",""blank"",""bar3"",""blank"",""r7""], [""blank"",""rwd"",""bar3"",""blank"",""bar1""]],
				wins: [{odd: 3, line: [0, 0, 0]}], fchips: 900, chips: 900, winProgressive: false}], fchips: 1500, winProgressive: false, progressivePrize: 0}");
			var wheels = machine.GetComponentsInChildren<SlotWheel_RapidFireSevens>();

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			// At least one tile of the third reel must have its bonus effect switched on.
			Assert.Contains(wheels[2].Items, t => ((SlotTile_RapidFireSevens)t).BonusEffects.gameObject.activeSelf);
			// The balance counts only the one 300 deduction, so the free spins cost nothing.
			Assert.Equal(chips - 300 + 1500, SlotScene.Chips);
			Assert.Equal("1500", SlotScene.WinText);
			Assert.True(ShowsBalance());
			int blank = (int)RapidFireSevensItemType.RFSIT_BLANK, bar3 = (int)RapidFireSevensItemType.RFSIT_BAR3;
			// The reels must end on the last free spin's matrix.
			Assert.Equal(new[] { bar3, blank, bar3, blank, (int)RapidFireSevensItemType.RFSIT_BAR2 }, Rows(wheels[0], 0));
			Assert.Equal(new[] { blank, (int)RapidFireSevensItemType.RFSIT_WILDRED, bar3, blank, (int)RapidFireSevensItemType.RFSIT_BAR1 }, Rows(wheels[2], 0));
		}

		/// <summary>
		/// The count text is reached by path under FreespinCanvas. If the canvas is missing,
		/// GameObject.Find returns null and the property throws instead of returning a count.
		/// </summary>
		static string FreespinCount { get { return GameObject.Find("FreespinCanvas").transform.Find("FreespinCountBG/FreespinCount").GetComponent<Text>().text; } }

		[Fact]
		public void TripleRedHotSevensFreespinStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<TripleRedHotSevensFreespin>("TRIPLEREDHOTSEVENSFREESPIN");
			long chips = SlotScene.Chips;
			// The spin starts no free spins, with freeSpinCount 0 and an empty freeSpins list, and
			// its win pays odd 2, or 600.
			SlotScene.NextSpin("TRIPLEREDHOTSEVENSFREESPIN", @"{firstSpin: {matrix: [[""blank"",""t7"",""blank"",""d7"",""blank""], [""s7"",""blank"",""t7"",""blank"",""b7""],
				[""blank"",""t7"",""blank"",""w7"",""blank""]], wins: [{odd: 2, line: [-1, 0, -1]}], chips: 600, winProgressive: false, freeSpinCount: 0, multiplier: 1},
				freeSpins: [], fchips: 600}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			// Each reply name is checked against the enum member listed beside it, such as t7
			// against TRHSFIT_R7.
			int blank = (int)TripleRedHotSevensFreespinItemType.TRHSFIT_BLANK, t7 = (int)TripleRedHotSevensFreespinItemType.TRHSFIT_R7;
			var wheels = machine.GetComponentsInChildren<SlotWheel_TripleRedHotSevensFreespin>();
			Assert.Equal(new[] { blank, t7, blank, (int)TripleRedHotSevensFreespinItemType.TRHSFIT_D7, blank }, Rows(wheels[0], 0));
			Assert.Equal(new[] { blank, t7, blank, (int)TripleRedHotSevensFreespinItemType.TRHSFIT_H7, blank }, Rows(wheels[2], 0));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		/// <summary>
		/// Scatters on the first two reels hold back the third; the spin's free spins play out, a
		/// free spin's own scatters add to their count, and their wins are added up.
		/// </summary>
		[Fact]
		public void TripleRedHotSevensFreespinAwardsFreeSpinsForScattersAndPlaysThem()
		{
			var machine = SlotScene.Enter<TripleRedHotSevensFreespin>("TRIPLEREDHOTSEVENSFREESPIN");
			long chips = SlotScene.Chips;
			// The first spin awards 2 free spins through scatters on all three reels. The first
			// free spin's own scatters raise the count to 3, so freeSpins holds three spins. Only
			// the last two pay, 600 and 900, which add up to the fchips of 1500.
			SlotScene.NextSpin("TRIPLEREDHOTSEVENSFREESPIN", @"{firstSpin: {matrix: [[""blank"",""bn"",""blank"",""d7"",""blank""], [""s7"",""blank"",""bn"",""blank"",""b7""],
				[""blank"",""t7"",""bn"",""w7"",""blank""]], wins: [], chips: 0, winProgressive: false, freeSpinCount: 2, multiplier: 1}, freeSpins: [
				{matrix: [[""blank"",""bn"",""blank"",""d7"",""blank""], [""blank"",""bn"",""blank"",""b7"",""blank""], [""blank"",""bn"",""blank"",""w7"",""blank""]],
				wins: [], chips: 0, winProgressive: false, freeSpinCount: 1, multiplier: 2},
				{matrix: [[""blank"",""t7"",""blank"",""d7"",""blank""], [""blank"",""t7"",""blank"",""b7"",""blank""], [""blank"",""t7"",""blank"",""w7"",""blank""]],
				wins: [{odd: 2, line: [-1, -1, -1]}], chips: 600, winProgressive: false, freeSpinCount: 0, multiplier: 3},
				{matrix: [[""blank"",""d7"",""blank"",""d7"",""blank""], [""blank"",""d7"",""blank"",""b7"",""blank""], [""b7"",""blank"",""d7"",""blank"",""w7""]],
				wins: [{odd: 3, line: [-1, -1, 0]}], chips: 900, winProgressive: false, freeSpinCount: 0, multiplier: 2}], fchips: 1500}");
			var wheels = machine.GetComponentsInChildren<SlotWheel_TripleRedHotSevensFreespin>();

			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);
			// The flag must go up within 10 seconds, while the third reel is still held back after
			// the first two reels show scatters.
			Assert.True(UnityHost.RunUntil(() => machine.bNeedWheelThreeExpectWin, 10f));
			// Three free spins take a long time to play out, so the idle wait allows 90 seconds.
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 90f));

			Assert.Equal(1, SlotScene.SpinRequests);
			// Three spins played out of three awarded shows that the free spin's extra award was
			// counted.
			Assert.Equal("3/3 SPINS", FreespinCount);
			Assert.Equal(chips - 300 + 1500, SlotScene.Chips);
			Assert.Equal("1500", SlotScene.WinText);
			Assert.True(ShowsBalance());
			int blank = (int)TripleRedHotSevensFreespinItemType.TRHSFIT_BLANK, d7 = (int)TripleRedHotSevensFreespinItemType.TRHSFIT_D7;
			// The third reel must end on the last free spin's cells.
			Assert.Equal(new[] { (int)TripleRedHotSevensFreespinItemType.TRHSFIT_B7, blank, d7, blank, (int)TripleRedHotSevensFreespinItemType.TRHSFIT_H7 }, Rows(wheels[2], 0));
		}
	}
}
