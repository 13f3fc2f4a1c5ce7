using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>What every slot machine rests on: its spin button states and how far each reel rolls.</summary>
	public class SlotMachineTests
	{
		static T BuildMachine<T>() where T : SlotMachine
		{
			T machine = null;
			UnityHost.Build(() => machine = Player.Scenes.Slot<T, SlotTile>("DOUBLEDIAMONDS", 8));
			return machine;
		}

		/// <summary>A machine as the slot games write one: the spin button goes to the current state, which ticks every frame.</summary>
		class Machine : SlotMachine
		{
			public int Spins;

			void Start()
			{
				AddState(new SlotMachineStateIdle<Machine>(this, "Idle"));
				AddState(new SlotMachineStateSpinOnce<Machine>(this, "SpinOnce"));
				AddState(new SlotMachineStateAutoSpin<Machine>(this, "AutoSpin"));
				GoToState("Idle");
			}

			public override void DoSpin() { Spins++; }

			public override void OnSpinButtonPressed()
			{
				GetCurState().OnSpinButtonPressed();
				bSpinButtonPressed = true;
			}

			public override void OnSpinButtonReleased()
			{
				GetCurState().OnSpinButtonReleased();
				bSpinButtonPressed = false;
			}

			void Update() { GetCurState().Update(Time.deltaTime); }
		}

		[Fact]
		public void SpinButtonTapSpinsOnceAndHoldingItAutoSpins()
		{
			UnityHost.Reset();
			var machine = BuildMachine<Machine>();
			UnityHost.Step();
			var spinButton = GameObject.Find("Canvas").transform.Find("Bot/BtnSpin").gameObject;
			Assert.True(machine.IsInState("Idle"));

			UnityHost.Click(spinButton);
			Assert.True(machine.IsInState("SpinOnce"));
			Assert.Equal(1, machine.Spins);
			machine.GetCurState().OnSpinEnd();
			Assert.True(machine.IsInState("Idle"));

			UnityHost.PointerDown(spinButton);
			UnityHost.StepSeconds(machine.HoldToAutoSpinTime + 0.1f);
			Assert.True(machine.IsInState("AutoSpin"));
			Assert.Equal(2, machine.Spins);
			Assert.False(spinButton.activeSelf);

			machine.GetCurState().OnSpinEnd();
			Assert.Equal(3, machine.Spins);
			UnityHost.Click(GameObject.Find("Canvas").transform.Find("Bot/BtnAutoSpin").gameObject);
			machine.GetCurState().OnSpinEnd();
			Assert.True(machine.IsInState("Idle"));
			Assert.Equal(3, machine.Spins);
		}

		[Fact]
		public void ExpectWinRollsTheLaterReelsLongerAfterANearWin()
		{
			UnityHost.Reset();
			var machine = BuildMachine<DoubleDiamond>();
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
	}
}
