using System;
using System.Globalization;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The lobby's ads through the ad networks' stand-ins, and the rewarded video's chips from the game-server stand-in.</summary>
	public class AdsTests
	{
		/// <summary>Makes the player's account as old as that, in whole days; the stand-in's players are new.</summary>
		static void AccountAge(int days)
		{
			UserController.Instance.User.createdDateTime = DateTime.UtcNow.AddDays(-days).AddMinutes(-1)
				.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>A tap on the lobby's rewarded-video button, then frames until the award has come.</summary>
		static void WatchRewardedVideo(LobbySceneManager lobby)
		{
			long chips = LobbyScene.Chips;
			lobby.gameObject.SendMessage("OnClickRewardedVideo");
			Assert.True(UnityHost.RunUntil(() => LobbyScene.Chips != chips));
			UnityHost.StepSeconds(1f);
		}

		[Fact]
		public void RewardedVideosWatchedFromTheLobbyAddTheServersAdsAwardOnceEach()
		{
			var lobby = LobbyScene.LogIn();
			AccountAge(3);
			Assert.True(UnityHost.RunUntil(() => lobby.RewardedAdsButton.activeSelf));
			Assert.True(lobby.hasPlayedAds);
			long chips = LobbyScene.Chips;

			WatchRewardedVideo(lobby);
			Assert.Equal(chips + 1100, LobbyScene.Chips);
			Assert.Equal("+1,100", PlayerDataManager.Instance.PurchasePopupText.text);
			WatchRewardedVideo(lobby);

			Assert.Equal(chips + 2200, LobbyScene.Chips);
			Assert.Equal(2, LobbyScene.Sent(Assets.Casino.Scripts.Common.AppClient.GetUserAdsAwardRoute));
		}

		[Fact]
		public void APayingPlayerSeesNoAds()
		{
			var lobby = LobbyScene.LogIn();
			AccountAge(3);
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			UserController.Instance.User.player.spent = 4.99;

			UnityHost.StepSeconds(11f);

			Assert.False(lobby.hasPlayedAds);
			Assert.False(lobby.RewardedAdsButton.activeSelf);
			Assert.False(AdsManager.Instance.ShowInterstitials(AdsManager.LobbyScreen));
			Assert.False(AdsManager.Instance.CanShowRewardedVideo());
		}

		[Fact]
		public void TheAdsSettingsKeepAdsFromTheFirstDayAndTheFirstLobbyAdFromTheSecond()
		{
			LobbyScene.LogIn();
			var user = UserController.Instance;

			Assert.False(user.CanUserSeeAds());
			AccountAge(1);
			Assert.True(user.CanUserSeeAds());
			Assert.False(user.CanUserSeeAds(true));
			AccountAge(2);
			Assert.True(user.CanUserSeeAds(true));
		}
	}
}
