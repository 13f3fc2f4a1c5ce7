/*
 * Checks the Thor slot against spin replies queued with SlotScene.NextSpin. The reels must end on
 * the replied matrix, and the win text and balance must match the reply. When an originMatrix
 * differs from the matrix, the machine nudges that reel and shows a slide or hammer effect on it.
 * Reels reads the five visible rows of each wheel as symbol ids, and Ids converts named matrices
 * into the same ids for comparison.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The spin of Thor, its nudges and the stack effect of a big win.</summary>
	public class ThorTests
	{
		/// <summary>The symbol ids of the five rows that each reel shows, from the left reel.</summary>
		static int[][] Reels(Thor machine)
		{
			// Wheels are sorted by Index so that the result runs left to right, and rows 1 to 5
			// are sampled from each wheel.
			return machine.GetComponentsInChildren<SlotWheel_Thor>().OrderBy(w => w.Index)
				.Select(w => Enumerable.Range(1, 5).Select(row => w.GetTileByIndex(row).GetTileType()).ToArray()).ToArray();
		}

		static int[][] Ids(string[][] reels)
		{
			return reels.Select(reel => reel.Select(Globals.Instance.GetItemIdByName).ToArray()).ToArray();
		}

		static string Matrix(string[][] reels)
		{
			// Builds the literal the reply expects, e.g. [['bar1','blank',...],[...]] with
			// single-quoted names.
			return "[" + string.Join(",", reels.Select(reel => "[" + string.Join(",", reel.Select(cell => "'" + cell + "'")) + "]")) + "]";
		}

		static readonly string[][] Sevens = { new[] { "bar1", "blank", "r7", "blank", "bar2" }, new[] { "bar3", "blank", "r7", "blank", "bar1" }, new[] { "w7", "blank", "r7", "blank", "b7" } };

		[Fact]
		public void ThorStopsOnTheRepliedReelsPaysTheWinAutoSpinsAndWantsCredit()
		{
			var machine = SlotScene.Enter<Thor>("THOR");
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("THOR", "{matrix: " + Matrix(Sevens) + ", wins: [{odd: 5, line: [0,0,0]}], chips: 1500, fchips: 1500, winProgressive: false}");

			SlotScene.Spin(machine);

			Assert.Equal(1, SlotScene.SpinRequests);
			// The 300 bet is taken and the replied 1500 chips are added.
			Assert.Equal(chips - 300 + 1500, SlotScene.Chips);
			Assert.Equal("1500", SlotScene.WinText);
			Assert.Equal(Ids(Sevens), Reels(machine));

			SlotScene.AutoSpin(machine, 2);
			Assert.True(SlotScene.RefusesToSpinWithoutCredit(machine));
		}

		/// <summary>Reel 0 lands on x30, x3, x1 from the top and slides one down to the replied matrix, x3 in the middle.</summary>
		static readonly string[][] Origin = { new[] { "x30", "x3", "x1", "blank", "r7" }, new[] { "bar1", "blank", "x3", "blank", "bar2" }, new[] { "w7", "blank", "x3", "blank", "b7" } };
		/// <summary>
		/// Only reel 0 differs from Origin, shifted one row down, so only SlideDownEffects[0]
		/// should light.
		/// </summary>
		static readonly string[][] Nudged = { new[] { "x3", "x30", "x3", "x1", "blank" }, Origin[1], Origin[2] };

		[Fact]
		public void ThorNudgesAReelFromTheOriginOntoTheRepliedMatrix()
		{
			var machine = SlotScene.Enter<Thor>("THOR");
			SlotScene.NextSpin("THOR", "{matrix: " + Matrix(Nudged) + ", originMatrix: " + Matrix(Origin)
				+ ", wins: [{odd: 6, line: [0,0,0]}], chips: 1800, fchips: 1800, winProgressive: false}");

			SlotScene.Spin(machine);

			Assert.Equal(Ids(Nudged), Reels(machine));
			Assert.True(machine.SlideDownEffects[0].gameObject.activeSelf);
			Assert.False(machine.SlideDownEffects[1].gameObject.activeSelf);
			Assert.Equal("1800", SlotScene.WinText);
		}

		[Fact]
		public void ThorRocksTheStackAndHammersTheNudgeOfABigWin()
		{
			var machine = SlotScene.Enter<Thor>("THOR");
			SlotScene.NextSpin("THOR", "{matrix: " + Matrix(Nudged) + ", originMatrix: " + Matrix(Origin)
				+ ", wins: [{odd: 30, line: [0,0,0]}], chips: 9000, fchips: 9000, winProgressive: false}");

			UnityHost.PointerDown(SlotScene.SpinButton);
			UnityHost.PointerUp(SlotScene.SpinButton);
			// A win of odd 30 plays the stack effect on reel 0 during the spin; the 60-second
			// timeout covers the animation.
			Assert.True(UnityHost.RunUntil(() => machine.StackExpectEffect[0].gameObject.activeSelf, 60f));
			Assert.True(UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f));

			Assert.Equal(Ids(Nudged), Reels(machine));
			Assert.False(machine.StackExpectEffect[0].gameObject.activeSelf);
			// After the spin, the big win shows the hammer on reel 0 only, and the stack effect is
			// off again.
			Assert.True(machine.HammerEffectIA[0].gameObject.activeSelf);
			Assert.False(machine.HammerEffectIA[1].gameObject.activeSelf);
			Assert.Equal("9000", SlotScene.WinText);
		}
	}
}
