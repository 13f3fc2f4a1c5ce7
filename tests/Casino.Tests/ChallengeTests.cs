/*
 * Plays one RapidFireSevens spin whose reply wins exactly the first challenge goal, then checks
 * the win panel, the award added to the chips and the move to the next level with its doubled goal
 * and reset spin count.
 */
using Assets.Casino.SlotScripts.Common;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>A slot's challenge against the game-server stand-in, in the RapidFireSevens scene of the slot fixture.</summary>
	public class ChallengeTests
	{
		[Fact]
		public void ASpinThatReachesTheChallengesGoalWinsItsAwardAndTheNextLevel()
		{
			var machine = SlotScene.Enter<RapidFireSevens>("RAPIDFIRESEVENS");
			var challenge = GameObject.Find("Canvas/challenge").GetComponent<ChallengeManager>();
			Assert.True(UnityHost.RunUntil(() => challenge.levelText.text == "1"));
			Assert.Equal("100K", challenge.goalText.text);
			Assert.Equal("+ 20,000", challenge.descriptionAwardText.text);
			Assert.Equal("0/100", challenge.spinCountText.text);
			long chips = SlotScene.Chips;
			// The first spin's reply pays 100000 chips, which equals the 100K goal shown for level
			// 1; it has no free spins.
			SlotScene.NextSpin("RAPIDFIRESEVENS", @"{firstSpin: {matrix: [[""blank"",""bar1"",""blank"",""r7"",""blank""],
				[""blank"",""bar2"",""blank"",""r7"",""blank""], [""blank"",""bar3"",""blank"",""r7"",""blank""]],
				wins: [{odd: 20, line: [0, 0, 0]}], chips: 100000, fchips: 100000, winProgressive: false},
				freeSpins: [], fchips: 100000, winProgressive: false, progressivePrize: 0}");

			SlotScene.Spin(machine);

			Assert.True(challenge.winPanel.activeSelf);
			Assert.Equal("+ 20,000", challenge.awardText.text);
			// The 300 bet is taken, then the 100000 win and the 20000 challenge award are added.
			Assert.Equal(chips - 300 + 100000 + 20000, SlotScene.Chips);
			Assert.True(UnityHost.RunUntil(() => challenge.levelText.text == "2"));
			Assert.Equal("200K", challenge.goalText.text);
			Assert.Equal("0/100", challenge.spinCountText.text);
		}
	}
}
