/*
 * Drives the logged-in lobby through two flows. The first covers the reminders scheduled after the
 * login awards and the push display mode set at login. The second has a guest switch to a Facebook
 * login from the settings and then invite friends. Each test starts from LobbyScene.LogIn and
 * advances the Unity loop with UnityHost until the expected state appears.
 */
using System.Linq;
using Assets.Casino.Scripts.Controller;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>Reminders and push through the device's stand-ins, and Facebook through its stand-in.</summary>
	public class SocialTests
	{
		[Fact]
		public void TheAwardsLeaveARemindToComeBackAndEachStartClearsThemAndStartsPush()
		{
			// Set to another mode first, so the next assertion proves that login itself switches
			// it to Notification.
			OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.InAppAlert;
			var lobby = LobbyScene.LogIn();
			Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);

			Assert.True(UnityHost.RunUntil(() => LocalNotification.Pending.Count == 1));
			Assert.Equal("Your DAILY BONUS is ready!", LocalNotification.Pending[0].title);
			// 18 hours in milliseconds: 18 × 3600 × 1000 = 64,800,000.
			Assert.Equal(18L * 3600 * 1000, LocalNotification.Pending[0].delayMs);
			lobby.gameObject.SendMessage("OnClickCollectButton");
			// Collecting replaces the daily reminder instead of adding one, so a single pending
			// entry with a one-hour delay follows.
			Assert.True(UnityHost.RunUntil(() => LocalNotification.Pending[0].title == "Your HOURLY BONUS is ready!"));
			Assert.Single(LocalNotification.Pending);
			Assert.Equal(3600L * 1000, LocalNotification.Pending[0].delayMs);

			// After a restart and one simulated second, no reminder is left pending.
			LobbyScene.Restart();
			UnityHost.StepSeconds(1f);
			Assert.Empty(LocalNotification.Pending);
		}

		[Fact]
		public void AGuestLogsInWithFacebookFromTheSettingsAndThenInvitesFriendsFromTheLobby()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(lobby.FacebookLoginButton.activeSelf);
			int guest = UserController.Instance.User.id;

			PlayerDataManager.Instance.settingManager.gameObject.SendMessage("OnClickFacebookLoginButton");

			// The login reloads the lobby, so the test waits for a new LobbySceneManager instance
			// and a changed user id before reading buttons.
			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby" && UserController.Instance.User.id != guest
				&& GameObject.Find("Lobby").GetComponent<LobbySceneManager>() != lobby));
			lobby = GameObject.Find("Lobby").GetComponent<LobbySceneManager>();
			Assert.StartsWith("fb", UserController.Instance.FacebookId);
			Assert.False(lobby.FacebookLoginButton.activeSelf);
			Assert.False(PlayerDataManager.Instance.settingManager.FacebookLoginButton.activeSelf);
			Assert.True(UnityHost.RunUntil(() => UserController.Instance.FirstName == "Player"));

			lobby.gameObject.SendMessage("OnClickFriendsButton");
			Assert.Equal("app request: Come play Fast Hit Slots-My Vegas Slots Casinos!", FB.Sent.Last());
		}
	}
}
