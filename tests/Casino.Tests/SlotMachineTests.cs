using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>What every slot machine rests on: how far each reel rolls, and the back key.</summary>
	public class SlotMachineTests
	{
		[Fact]
		public void ExpectWinRollsTheLaterReelsLongerAfterANearWin()
		{
			UnityHost.Reset();
			DoubleDiamond machine = null;
			UnityHost.Build(() => machine = Player.Scenes.Slot<DoubleDiamond, SlotTile>("DOUBLEDIAMONDS", 8));
			GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID("WILDREDSEVENS");
			Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
			machine.totalLine = GameDefines.MaxLineNum;
			var strategy = ExpectWinStrategyFactory.Instance.CreateExpectWinStrategy("WILDREDSEVENS", machine);

			// Wilds on the first reel and a red seven, the trigger, in the middle of the second.
			Globals.Instance.SetResultMatrix(new string[,] { { "~~", "wp", "wp", "wp", "~~" },
				{ "~~", "b7", "r7", "1b", "~~" }, { "~~", "2b", "3b", "b7", "~~" } });
			strategy.DoExpectWin(out int[] counts, out float[] repeatTimes, out float[] lastTimes);
			Assert.Equal(new[] { 5, 13, 5 + 120 }, counts);
			Assert.Equal(GameDefines.RepeatTime / 3, repeatTimes[2]);
			Assert.True(machine.bNeedWheelThreeExpectWin && machine.bNeedPlayBonus2);

			Globals.Instance.SetResultMatrix(new string[,] { { "~~", "1b", "~~", "2b", "~~" },
				{ "~~", "b7", "~~", "1b", "~~" }, { "~~", "2b", "3b", "b7", "~~" } });
			strategy.DoExpectWin(out counts, out repeatTimes, out lastTimes);
			Assert.Equal(new[] { 5, 13, 21 }, counts);
			Assert.False(machine.bNeedPlayBonus2);
		}

		/// <summary>
		/// Escape, the device's back key, held while the reels roll leaves the spin be; pressed when
		/// the machine is idle again, it goes back to the lobby.
		/// </summary>
		[Theory]
		[InlineData("DOUBLEDIAMONDS")]
		[InlineData("LIGHTNINGLINK")]
		[InlineData("LIGHTNINGLINKBIGWHEEL")]
		[InlineData("QUICKHIT")]
		[InlineData("QUICKHITMEGADIAMOND")]
		[InlineData("REDHOTRESPIN")]
		[InlineData("TRIPLEREDHOTSEVENSFREESPIN")]
		public void EscapeLeavesForTheLobbyOnlyFromAnIdleMachine(string slotId)
		{
			var machine = SlotScene.Enter<SlotMachine>(slotId);
			string scene = UnityHost.ActiveScene;
			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);

			UnityHost.SetKey(KeyCode.Escape, true);
			UnityHost.StepSeconds(0.5f);
			UnityHost.SetKey(KeyCode.Escape, false);
			Assert.False(machine.IsInState("Idle"));
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));
			Assert.Equal(scene, UnityHost.ActiveScene);

			UnityHost.SetKey(KeyCode.Escape, true);
			UnityHost.Step();
			UnityHost.SetKey(KeyCode.Escape, false);
			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby"));
		}
	}
}
