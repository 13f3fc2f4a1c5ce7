using System.Linq;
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
			var machine = SlotScene.Enter<DoubleDiamond, SlotTile>("DOUBLEDIAMONDS", 8,
				m => Player.Scenes.Add<UnityEngine.UI.Image>(m.cellItemPrefab.transform, "Shape"));
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("DOUBLEDIAMONDS", @"{matrix: [[""blank"",""bar1"",""blank"",""red7"",""blank""],
				[""blank"",""bar2"",""blank"",""red7"",""blank""], [""blank"",""bar3"",""blank"",""red7"",""blank""]],
				wins: [{odd: 20, line: [0, 0, 0]}], fchips: 6000, winProgressive: false}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			Assert.Equal(chips - 300 + 6000, SlotScene.Chips);
			Assert.Equal("6000", SlotScene.WinText);
			int blank = (int)DoubleDiamondItemType.DDIT_BLANK, red7 = (int)DoubleDiamondItemType.DDIT_RED7;
			var wheels = machine.GetComponentsInChildren<SlotWheel>().OrderBy(w => w.idx).ToArray();
			Assert.Equal(new[] { blank, (int)DoubleDiamondItemType.DDIT_BAR1, blank, red7, blank }, Reel(wheels[0], 5));
			Assert.Equal(new[] { blank, (int)DoubleDiamondItemType.DDIT_BAR3, blank, red7, blank }, Reel(wheels[2], 5));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}
	}
}
