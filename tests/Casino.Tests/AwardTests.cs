using System;
using Assets.Casino.Scripts.Controller;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The lobby's daily and hourly awards against the game-server stand-in.</summary>
	public class AwardTests
	{
		/// <summary>
		/// Groups thousands in the current culture, e.g. 1234567 becomes "1,234,567" where the
		/// separator is a comma, which is how the chip label is compared.
		/// </summary>
		static string Thousands(long chips) { return chips.ToString("#,##0"); }

		[Fact]
		public void TheDailyAwardIsRevealedStepByStepAndCollectFliesItIntoTheChips()
		{
			LobbyScene.LogIn();
			long chips = LobbyScene.Chips;
			var daily = PlayerDataManager.Instance.dailyAwardManager;

			Assert.True(UnityHost.RunUntil(() => daily.gameObject.activeSelf));
			Assert.True(daily.Day1Active.activeSelf);
			Assert.Equal("Tomorrow", daily.Day2InActiveText.text);
			Assert.Equal("10,000", daily.BonusText.text);
			// The reveal is timed: the multiplier shows after about 1.1 s, and the collect button
			// is still hidden at about 4.1 s but shown by about 5.1 s.
			UnityHost.StepSeconds(1.1f);
			Assert.Equal("x1", daily.MultiplierText.text);
			UnityHost.StepSeconds(3f);
			Assert.False(daily.CollectButton.activeSelf);
			UnityHost.StepSeconds(1f);
			Assert.True(daily.CollectButton.activeSelf);
			Assert.Equal("10,000", daily.TotalChipsText.text);
			Assert.Equal(Thousands(chips), LobbyScene.ChipsText);

			daily.gameObject.SendMessage("Collect");

			// The window closes at once, but the chip label only reaches the new total about 1.5 s
			// later, after the offer window has opened.
			Assert.False(daily.gameObject.activeSelf);
			var offer = PlayerDataManager.Instance.TimelyOfferWindow.GetComponent<EasterOfferManager>();
			Assert.True(UnityHost.RunUntil(() => offer.gameObject.activeSelf));
			Assert.Equal("$9.99", offer.ShopItemGrid.GetComponentsInChildren<ShopItem>()[1].Price.text);
			UnityHost.StepSeconds(1.5f);
			Assert.Equal(Thousands(chips + 10000), LobbyScene.ChipsText);
		}

		/// <summary>
		/// Milliseconds since the Unix epoch as a string, e.g. one second past the epoch gives
		/// "1000".
		/// </summary>
		static string Ms(DateTime time) { return ((long)(time - DateTime.UnixEpoch).TotalMilliseconds).ToString(); }

		/// <summary>Sets the Christmas festival, which the lobby checks when the daily award is already taken, to the given days from now.</summary>
		static void Festival(int fromDays, int toDays)
		{
			var parameters = EconomyController.Instance.Economy.gameParameters;
			parameters.chrismasFestivalStartTime = Ms(DateTime.UtcNow.AddDays(fromDays));
			parameters.chrismasFestivalEndTime = Ms(DateTime.UtcNow.AddDays(toDays));
		}

		[Fact]
		public void ADailyAwardTakenAlreadyOpensTheFestivalShopInTheFestivalAndElseTheTimelyOffer()
		{
			LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => PlayerDataManager.Instance.dailyAwardManager.gameObject.activeSelf));

			// The first login already took today's daily award, so after the restart the lobby
			// shows no daily window and looks at the festival instead.
			LobbyScene.Restart();
			// The festival starts tomorrow, so now is outside it and the timely offer opens.
			Festival(1, 2);
			Assert.True(UnityHost.RunUntil(() => PlayerDataManager.Instance.TimelyOfferWindow.activeSelf));
			Assert.False(PlayerDataManager.Instance.dailyAwardManager.gameObject.activeSelf);
			Assert.False(PlayerDataManager.Instance.easterOfferManager.gameObject.activeSelf);

			LobbyScene.Restart();
			// Yesterday to tomorrow covers now, so the festival shop opens, here with 6 items.
			Festival(-1, 1);
			var shop = PlayerDataManager.Instance.easterOfferManager;
			Assert.True(UnityHost.RunUntil(() => shop.gameObject.activeSelf));
			Assert.Equal(6, shop.ShopItemGrid.transform.childCount);
			Assert.False(PlayerDataManager.Instance.TimelyOfferWindow.activeSelf);
		}

		[Fact]
		public void TheHourlyAwardIsCollectedWhenItsCountdownHasEndedAndTheCountdownStartsAgain()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			// One more frame after the daily award so that the collect button has been refreshed
			// before it is checked.
			UnityHost.Step();
			Assert.True(lobby.CollectButton.interactable);
			Assert.True(lobby.CollectTextImage.gameObject.activeSelf);
			long chips = LobbyScene.Chips;

			lobby.gameObject.SendMessage("OnClickCollectButton");

			Assert.True(UnityHost.RunUntil(() => LobbyScene.Chips != chips));
			Assert.Equal(chips + 5500, LobbyScene.Chips);
			Assert.Equal("+5,500", PlayerDataManager.Instance.PurchasePopupText.text);
			UnityHost.StepSeconds(2.5f);
			Assert.Equal(Thousands(chips + 5500), LobbyScene.ChipsText);
			Assert.False(lobby.CollectButton.interactable);
			// After about 2.5 s of a one-hour countdown the text reads 59:57 or so, hence only the
			// prefix is checked.
			Assert.StartsWith("59:5", lobby.HourlyBonusTimeText.text);

			// 3600 frames of one second each, an hour of game time, end the countdown, which then
			// shows an empty text.
			UnityHost.StepSeconds(3600f, 1f);
			Assert.True(lobby.CollectButton.interactable);
			Assert.Equal("", lobby.HourlyBonusTimeText.text);
		}
	}
}
