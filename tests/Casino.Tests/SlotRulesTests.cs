using StarUtil;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The per-game tables every slot machine starts from, and the timers that pace its effects.</summary>
	public class SlotRulesTests
	{
		[Fact]
		public void GlobalsMapsAGameSymbolsAndResultMatrix()
		{
			UnityHost.Reset();
			// Each game's reel data is stored under GameDefines' spelling of its type and read back
			// under the type Globals gives the slot id.
			foreach (var slotId in new[] { "DOUBLEDIAMONDS", "TRIPLEDOUBLEDIAMONDS", "WILDREDSEVENS", "DOUBLEGOLD",
				"TRIPLEREDHOTSEVENS", "REDWHITEBLUE", "FIVETIMEMADNESS", "REDHOTRESPIN", "FIVETIMERESPIN", "DAVINCIDIAMOND",
				"QUICKHIT", "LIGHTNINGLINK", "FUFUFU", "LIGHTNINGLINKBIGWHEEL", "TRIPLEREDHOTSEVENSFREESPIN", "FIVEXSLIDING",
				"RAPIDFIRESEVENS", "QUICKHITMEGADIAMOND", "FROZENLAND", "THOR", "TOPDOLLAR", "DOUBLEGOLDJACKPOT", "FIREROLL" })
			{
				GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(slotId);
				// The slot id is the message, naming the game whose type has no lines or cells.
				Assert.True(GameDefines.MaxLineNum > 0 && GameDefines.ResultCellNumPerLine > 0, slotId);
			}

			GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID("QUICKHITMEGADIAMOND");
			// The game type's globals are initialised before the matrix is set.
			Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
			Assert.Equal(13, GameDefines.MaxCellTypeNum);
			Globals.Instance.SetResultMatrix(new string[,] { { "WILD", "d1", "~~" }, { "r7", "D2", "blank" },
				{ "bonus", "d3", "cherry" }, { "bar1", "bar2", "bar3" }, { "grape", "watermelon", "dollar" } });
			// Each name maps to its id cell by cell, capitalised ones too, and "~~" maps to 13,
			// the MaxCellTypeNum above.
			Assert.Equal(new int[,] { { 0, 9, 13 }, { 1, 10, 13 }, { 12, 11, 8 }, { 5, 4, 3 }, { 6, 7, 2 } }, Globals.Instance.ResultMatrix);
			// The id read back, 10, maps to QH2IT_D2.
			Assert.Equal(QuickHit2ItemType.QH2IT_D2, Globals.Instance.GetItemTypeById<QuickHit2ItemType>(Globals.Instance.ResultMatrix[1, 1]));
		}

		[Fact]
		public void TimerFiresOnTheFrameLoopOrAtOnceWhenCompleted()
		{
			UnityHost.Reset();
			int fired = 0;
			var timer = Timer.Register(1f, () => fired++);
			// 0.9 s is short of the 1 s timer, and 0.2 s more passes it.
			UnityHost.StepSeconds(0.9f);
			Assert.False(timer.isDone);
			UnityHost.StepSeconds(0.2f);
			Assert.True(timer.isDone);
			// The timer fires once, not again on later frames.
			Assert.Equal(1, fired);

			var cut = Timer.Register(10f, () => fired++);
			// CompleteRightNow runs the callback at once, with no frame stepped.
			cut.CompleteRightNow();
			Assert.True(cut.isDone);
			Assert.Equal(2, fired);
			UnityHost.StepSeconds(11f);
			// A completed timer does not fire again when its time comes.
			Assert.Equal(2, fired);
		}
	}
}
