using Assets.Casino.SlotScripts.Common;
using UnityEngine;
using Xunit;
using static Player.Scenes;

namespace Casino.Tests
{
	/// <summary>A slot's challenge against the game-server stand-in, in the RapidFireSevens scene of the slot fixture.</summary>
	public class ChallengeTests
	{
		static long Number(string text) { return long.Parse(text.Replace(",", "").Replace("+", "").Trim()); }

		[Fact]
		public void ASpinThatReachesTheChallengesGoalWinsItsAwardAndTheNextLevel()
		{
			var machine = SlotScene.Enter<RapidFireSevens, SlotTile_RapidFireSevens>("RAPIDFIRESEVENS", 12,
				m => Add<UnityEngine.UI.Image>(m.cellItemPrefab.transform, "Shape"));
			var challenge = GameObject.Find("Canvas/challenge").GetComponent<ChallengeManager>();
			Assert.True(UnityHost.RunUntil(() => challenge.levelText.text != ""));
			int level = int.Parse(challenge.levelText.text);
			long goal = Number(challenge.descriptionGoalText.text), award = Number(challenge.descriptionAwardText.text);
			long chips = SlotScene.Chips;
			SlotScene.NextSpin("RAPIDFIRESEVENS", @"{firstSpin: {matrix: [[""blank"",""bar1"",""blank"",""r7"",""blank""],
				[""blank"",""bar2"",""blank"",""r7"",""blank""], [""blank"",""bar3"",""blank"",""r7"",""blank""]],
				wins: [{odd: 20, line: [0, 0, 0]}], chips: " + goal + ", fchips: " + goal + @", winProgressive: false},
				freeSpins: [], fchips: " + goal + ", winProgressive: false, progressivePrize: 0}");

			SlotScene.Spin(machine);

			Assert.True(challenge.winPanel.activeSelf);
			Assert.Equal("+ " + award.ToString("#,##0"), challenge.awardText.text);
			Assert.Equal(chips - 300 + goal + award, SlotScene.Chips);
			Assert.True(UnityHost.RunUntil(() => challenge.levelText.text == (level + 1).ToString()));
			Assert.Equal("0/100", challenge.spinCountText.text);
		}
	}
}
