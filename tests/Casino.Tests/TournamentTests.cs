/*
 * Runs a slot tournament in the DoubleDiamond scene against the game server's tournament clock.
 * The first test shifts the clock a day ahead to stay clear of other tests' entrants, then ten
 * minutes more to end the round. It follows a win into first rank, then the prize payout and
 * share, then the 30-second gap before the next tournament. The second test counts rank requests
 * after a bet change moves the player into another group's tournament.
 */
using System;
using System.Linq;
using Assets.Casino.Scripts.Common;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>A slot's tournament against the game-server stand-in, in the DoubleDiamond scene of the slot fixture.</summary>
	public class TournamentTests
	{
		[Fact]
		public void AWinInTheTournamentRanksThePlayerTheEndPaysThePrizeAndTheNextStartsHalfAMinuteLater()
		{
			// A day ahead, the tournament has no other entrant from the other tests' guests.
			FirstScene.Server.TournamentClock = TimeSpan.FromDays(1);
			try
			{
				var machine = SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
				var tournament = GameObject.Find("Canvas/Tournamnent").GetComponent<TournamentManager>();
				var inProgress = tournament.InProgressManager;
				Assert.True(UnityHost.RunUntil(() => inProgress.TournamentPanelObject.activeSelf));
				// The default bet group shows a 300,000 pool and a 300 to 3,000 bet range.
				Assert.Equal("300,000", inProgress.PricePoolText.text);
				Assert.Equal("300 - 3,000", inProgress.BetRangeText.text);
				Assert.Equal("0", inProgress.rank1.PointText.text);
				SlotScene.NextSpin("DOUBLEDIAMONDS", @"{matrix: [[""blank"",""bar1"",""blank"",""red7"",""blank""],
					[""blank"",""bar2"",""blank"",""red7"",""blank""], [""blank"",""bar3"",""blank"",""red7"",""blank""]],
					wins: [{odd: 20, line: [0, 0, 0]}], fchips: 6000, winProgressive: false}");

				SlotScene.Spin(machine);

				// The 6000-chip win counts as 6,000 points and puts the player at #1.
				Assert.True(UnityHost.RunUntil(() => inProgress.rank1.PointText.text == "6,000"));
				Assert.Equal("#1", inProgress.rank1.RankText.text);
				// Moving the clock ten minutes on ends the tournament, and the result view
				// replaces the in-progress panel.
				FirstScene.Server.TournamentClock += TimeSpan.FromMinutes(10);
				Assert.True(UnityHost.RunUntil(() => tournament.ResultManager.gameObject.activeSelf));
				Assert.False(inProgress.gameObject.activeSelf);
				Assert.Equal("1st", tournament.ResultManager.FinalRankText.text);
				// First place pays 150,000, half of the 300,000 pool.
				Assert.Equal("150,000", tournament.winManager.prizeText.text);
				long chips = SlotScene.Chips;

				// Ticking the checkbox before Collect makes the payout also post a share, which
				// the FB.Sent check below reads.
				tournament.winManager.gameObject.SendMessage("ClickCheckbox");
				tournament.winManager.gameObject.SendMessage("Collect");

				Assert.True(UnityHost.RunUntil(() => SlotScene.Chips != chips));
				Assert.Equal(chips + 150000, SlotScene.Chips);
				Assert.Equal("share link: https://www.studio.example/ I win tournament prize of 150,000", FB.Sent.Last());
				// The next tournament opens 30 seconds after the payout: still hidden at 29
				// seconds and shown after 31.
				UnityHost.StepSeconds(29f);
				Assert.False(inProgress.gameObject.activeSelf);
				UnityHost.StepSeconds(2f);
				Assert.True(UnityHost.RunUntil(() => inProgress.TournamentPanelObject.activeSelf));
				Assert.Equal("0", inProgress.rank1.PointText.text);
			}
			finally
			{
				// Reset so that other tests see the unshifted clock.
				FirstScene.Server.TournamentClock = TimeSpan.Zero;
			}
		}

		[Fact]
		public void ABetOfAnotherGroupStartsItsTournamentAndTheRankIsAskedForOnceEveryEightSeconds()
		{
			SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			var inProgress = GameObject.Find("Canvas/Tournamnent").GetComponent<TournamentManager>().InProgressManager;
			Assert.True(UnityHost.RunUntil(() => inProgress.TournamentPanelObject.activeSelf));
			// Four bet raises move past 3,000 into another group's tournament.
			for (int i = 0; i < 4; i++) UnityHost.Click(GameObject.Find("Canvas/Bot/BetPlusBtn"));
			Assert.True(UnityHost.RunUntil(() => inProgress.BetRangeText.text != "300 - 3,000"));
			int asked = 0;
			var log = FirstScene.Server.Log;
			// Wraps the server log to count rank requests, while still passing each line to the
			// previous handler.
			FirstScene.Server.Log = line =>
			{
				log(line);
				if (line.StartsWith(AppClient.TournamentCurrentRankByIdRoute)) System.Threading.Interlocked.Increment(ref asked);
			};

			UnityHost.StepSeconds(20f);

			// Asked at about 9 and 17 seconds; a poll of the earlier tournament would ask as often again.
			Assert.True(UnityHost.RunUntil(() => asked >= 2, 2f));
			// The short sleep lets any late request land before asserting exactly two, showing
			// that the earlier tournament is no longer polled.
			System.Threading.Thread.Sleep(300);
			Assert.Equal(2, asked);
		}
	}
}
