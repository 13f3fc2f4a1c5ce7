/*
 * The tests build their replies from compact strings. Matrix turns reels written as
 * space-separated cells split by '|' into a nested list, Spin wraps one spin's reels, ball values,
 * line wins, free spins and respins, and Reply adds the free spins and the total fchips. Each test
 * queues one reply, spins once, and checks the balance, the win text and the reels as read back by
 * Reels. Reels works with both machines' wheel types. Symbol names are turned into ids through
 * Globals, so the expected values follow the game's item table.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The spin of LightningLink and of LightningLink2 (the big wheel), their free spins and the lightning respin.</summary>
	public class LightningLinkTests
	{
		/// <summary>The symbol ids of each reel's three rows, from the left reel.</summary>
		static int[][] Reels(SlotMachine machine)
		{
			// The two machines index their wheels and tiles through different members, Index and
			// GetTileByIndex against idx and GetTileByIdx, so each is read its own way. Sorting
			// makes entry 0 the left reel whatever the child order is.
			if (machine is LightningLink2)
				return machine.GetComponentsInChildren<SlotWheel_LightningLink2>().OrderBy(w => w.Index)
					.Select(w => Enumerable.Range(0, 3).Select(row => w.GetTileByIndex(row).GetTileType()).ToArray()).ToArray();
			return machine.GetComponentsInChildren<SlotWheel_LightningLink>().OrderBy(w => w.idx)
				.Select(w => Enumerable.Range(0, 3).Select(row => w.GetTileByIdx(row).GetTileType()).ToArray()).ToArray();
		}

		/// <summary>A matrix of the reply from its reels split by "|", their cells by spaces; "-" is an empty cell.</summary>
		static string Matrix(string reels)
		{
			// For example, "50 - 50 | - 100 -" becomes [['50','','50'],['','100','']].
			// RemoveEmptyEntries drops the blanks left around each "|".
			return "[" + string.Join(",", reels.Split('|').Select(reel => "[" + string.Join(",",
				reel.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(cell => cell == "-" ? "''" : "'" + cell + "'")) + "]")) + "]";
		}

		/// <summary>
		/// Five reels of three empty cells, used when a spin carries no ball values.
		/// </summary>
		static readonly string NoBalls = Matrix("- - - | - - - | - - - | - - - | - - -");

		/// <summary>One spin of a reply: its reels, line wins and ball values, the free spins and the respins it starts.</summary>
		static string Spin(string reels, long chips, string lineWins = "[]", string balls = null, int freeSpins = 0, string freespin = "null", string respins = "[]", string winMap = "[]")
		{
			// chips appears both at the top level and inside firstSpinResult with the same value.
			// The respin part always starts at odd 0 and chips 0, and it only plays when respins
			// are given.
			return "{chips: " + chips + ", freeSpinCount: " + freeSpins + ", firstSpinResult: {matrix: " + Matrix(reels) + ", ball: {count: 0, valueMatrix: "
				+ (balls == null ? NoBalls : Matrix(balls)) + "}, lineWins: " + lineWins + ", chips: " + chips + ", freespin: " + freespin
				+ "}, respinResult: {odd: 0, chips: 0, respins: " + respins + ", winMap: " + winMap + "}}";
		}

		static string Reply(string firstSpin, long fchips, params string[] freeSpins)
		{
			// The free spins are joined in the order given, which is the order they play.
			return "{firstSpin: " + firstSpin + ", freeSpins: [" + string.Join(",", freeSpins) + "], fchips: " + fchips + ", winProgressive: false}";
		}

		static int Id(string name) { return Globals.Instance.GetItemIdByName(name); }

		[Fact]
		public void LightningLinkStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<LightningLink>("LIGHTNINGLINK");
			long chips = SlotScene.Chips;
			// The first three reels start with deer, the line the win names. The spin pays 600,
			// the same as fchips.
			SlotScene.NextSpin("LIGHTNINGLINK", Reply(Spin("deer a k | deer q j | deer ten nine | owl a k | bunny q j", 600, "[{line: [0,0,0,1,1,3]}]"), 600));

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 600, SlotScene.Chips);
			Assert.Equal("600", SlotScene.WinText);
			var reels = Reels(machine);
			Assert.Equal(new[] { Id("deer"), Id("a"), Id("k") }, reels[0]);
			Assert.Equal(new[] { Id("bunny"), Id("q"), Id("j") }, reels[4]);

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void LightningLinkPlaysTheFreeSpinsItsScattersWinWithoutAskingTheServer()
		{
			var machine = SlotScene.Enter<LightningLink>("LIGHTNINGLINK");
			long chips = SlotScene.Chips;
			// The total of 1200 is the triggering spin's 300, plus the first free spin's 900, plus
			// the second free spin's 0.
			SlotScene.NextSpin("LIGHTNINGLINK", Reply(
				Spin("a k q | bonus j ten | nine bonus a | k q bonus | j ten nine", 300, freeSpins: 2,
					freespin: "{count: 2, chips: 300, matrix: [[0,0,0],[1,0,0],[0,1,0],[0,0,1],[0,0,0]]}"),
				1200,
				Spin("owl a k | owl q j | owl ten nine | a k q | j ten nine", 900, "[{line: [0,0,0,1,1,3]}]"),
				Spin("squirrel a k | deer q j | owl ten nine | bunny k q | j ten nine", 0)));

			SlotScene.Spin(machine);

			// Both free spins come from this one reply, so only a single request is made.
			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 1200, SlotScene.Chips);
			Assert.Equal("1200", SlotScene.WinText);
			// The reels end on the second free spin's matrix.
			Assert.Equal(new[] { Id("squirrel"), Id("a"), Id("k") }, Reels(machine)[0]);
			// The message counts only the free spins' own wins, 900 plus 0, and leaves out the
			// triggering spin's 300.
			Assert.Equal("Free Spins Total Win:900!", GameObject.Find("FreespinCanvas").transform.Find("FreespinMsg").GetComponent<TextMeshProUGUI>().text);
		}

		[Fact]
		public void LightningLinkRespinsDropBallsAndPayTheirValues()
		{
			var machine = SlotScene.Enter<LightningLink>("LIGHTNINGLINK");
			long chips = SlotScene.Chips;
			// The first respin drops one ball on reel 1, row 1, with value 100. The second respin
			// has count 0 and drops nothing, so the respins end there.
			string respin = "{count: 1, ballCount: 7, matrix: " + Matrix("50 - 50 | - 100 - | 50 50 - | - - mini | 50 - -")
				+ ", dropMatrix: " + Matrix("- - - | - ball - | - - - | - - - | - - -") + "}";
			string still = "{count: 0, ballCount: 7, matrix: " + Matrix("50 - 50 | - 100 - | 50 50 - | - - mini | 50 - -")
				+ ", dropMatrix: " + NoBalls + "}";
			SlotScene.NextSpin("LIGHTNINGLINK", Reply(
				Spin("ball a ball | k q j | ball ball ten | nine a ball | ball k q", 0, balls: "50 - 50 | - - - | 50 50 - | - - mini | 50 - -",
					respins: "[" + respin + "," + still + "]", winMap: "[[50,0,50],[0,100,0],[50,50,0],[0,0,2400],[50,0,0]]"),
				2750));

			SlotScene.Spin(machine);

			Assert.Equal(chips - 300 + 2750, SlotScene.Chips);
			Assert.Equal("2750", SlotScene.WinText);
			// The ball dropped by the respin must land on the cell its dropMatrix names and show
			// the value from the respin's matrix.
			var dropped = machine.GetComponentsInChildren<SlotWheel_LightningLink>().Single(w => w.idx == 1).GetTileByIdx(1);
			Assert.Equal(Id("ball"), dropped.GetTileType());
			Assert.Equal("$100", dropped.NumberText.text);
		}

		[Fact]
		public void LightningLink2StopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<LightningLink2>("LIGHTNINGLINKBIGWHEEL");
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("LIGHTNINGLINKBIGWHEEL", Reply(Spin("major1 minor1 minor2 | major1 minor3 minor4 | major1 minor5 wild | major2 minor1 minor2 | major3 minor3 minor4",
				900, "[{line: [0,0,0,1,1,3]}]"), 900));

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 900, SlotScene.Chips);
			Assert.Equal("900", SlotScene.WinText);
			// The player bar must come to show the new balance, such as 10,300 for 10,600 less
			// 300, and is polled rather than read once.
			Assert.True(UnityHost.RunUntil(() => PlayerDataManager.Instance.ChipsText.text == (chips - 300 + 900).ToString("#,##0")));
			var reels = Reels(machine);
			Assert.Equal(new[] { Id("major1"), Id("minor1"), Id("minor2") }, reels[0]);
			Assert.Equal(new[] { Id("major3"), Id("minor3"), Id("minor4") }, reels[4]);

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		[Fact]
		public void LightningLink2FreeSpinsRollTheBigWheelOnTheMiddleReelsResult()
		{
			var machine = SlotScene.Enter<LightningLink2>("LIGHTNINGLINKBIGWHEEL");
			long chips = SlotScene.Chips;
			// The free spin pays nothing, so the balance ends where it began: 300 is deducted and
			// 300 is won. The free spin shows balls worth 500 on the top row of the three middle
			// reels.
			SlotScene.NextSpin("LIGHTNINGLINKBIGWHEEL", Reply(
				Spin("minor1 minor2 minor3 | bonus minor4 minor5 | minor1 bonus minor2 | minor3 minor4 bonus | minor5 minor1 minor2", 300, freeSpins: 1,
					freespin: "{count: 1, chips: 300, matrix: [[0,0,0],[1,0,0],[0,1,0],[0,0,1],[0,0,0]]}"),
				300,
				Spin("minor1 minor2 minor3 | ball minor4 minor5 | ball minor4 minor5 | ball minor4 minor5 | minor5 minor1 minor2", 0,
					balls: "- - - | 500 - - | 500 - - | 500 - - | - - -")));
			// The big wheel is found through its parent, since Find with a plain name does not
			// reach it while it is hidden.
			var wheel = GameObject.Find("Canvas/SlotBG/MachineFront").transform.Find("BigSlotWheel").GetComponent<BigSlotWheel>();

			SlotScene.Spin(machine);

			Assert.Equal(chips - 300 + 300, SlotScene.Chips);
			// Tile 0 of the big wheel must hold a ball showing the middle reels' value of $500.
			var landed = (BigSlotTile)wheel.GetTileByIndex(0);
			Assert.Equal(Id("ball"), landed.GetTileType());
			Assert.Equal("$500", landed.NumberText.text);
			Assert.False(wheel.gameObject.activeSelf);
			// Passing true also collects the inactive wheels, so a reel left hidden after the big
			// wheel closes would fail the check.
			Assert.All(machine.GetComponentsInChildren<SlotWheel_LightningLink2>(true), w => Assert.True(w.gameObject.activeSelf));
		}
	}
}
