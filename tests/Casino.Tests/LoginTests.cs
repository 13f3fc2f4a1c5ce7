using System.Collections.Generic;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>Starting the program against the game-server stand-in: the logins and the token relogin.</summary>
	public class LoginTests
	{
		/// <summary>Runs frames until the scene is entered, noting every scene on the way.</summary>
		static List<string> ScenesUntil(string scene)
		{
			var seen = new List<string> { UnityHost.ActiveScene };
			Assert.True(UnityHost.RunUntil(() =>
			{
				if (seen[seen.Count - 1] != UnityHost.ActiveScene) seen.Add(UnityHost.ActiveScene);
				return UnityHost.ActiveScene == scene;
			}));
			return seen;
		}

		[Fact]
		public void AGuestLogsInFromTheLoginSceneToTheLobby()
		{
			FirstScene.Build(FirstScene.Server.GatewayUrl);
			Assert.Equal("Login", UnityHost.ActiveScene);

			GameObject.Find("Login").SendMessage("OnClickGuestLoginButton");

			Assert.Equal(new[] { "Login", "Loading", "Lobby" }, ScenesUntil("Lobby"));
			Assert.NotEmpty(UserController.Instance.Token);
			Assert.True(UserController.Instance.User.player.chips > 0);
			Assert.NotEmpty(EconomyController.Instance.SlotEconomyList);
		}

		[Fact]
		public void ALoginTheServerRefusesShowsItsReply()
		{
			FirstScene.Build(FirstScene.Server.GatewayUrl);
			UserController.Instance.DeviceId = "";

			GameObject.Find("Login").SendMessage("OnClickGuestLoginButton");

			var box = MessageboxManager.Instance.generalErrorManager;
			Assert.True(UnityHost.RunUntil(() => box.gameObject.activeSelf));
			Assert.Contains("login needs a facebookId or a deviceId", box.ErrorMessage.text);
			Assert.Equal("Login", UnityHost.ActiveScene);
		}

		[Fact]
		public void ASecondStartRelogsWithTheStoredTokenStraightToTheLobby()
		{
			FirstScene.LogInAsGuest();
			string token = UserController.Instance.Token;
			int id = UserController.Instance.User.id;

			FirstScene.Build(FirstScene.Server.GatewayUrl, keepStorage: true);

			Assert.DoesNotContain("Login", ScenesUntil("Lobby"));
			Assert.Equal(token, UserController.Instance.Token);
			Assert.Equal(id, UserController.Instance.User.id);
		}

		[Fact]
		public void AnUnknownTokenSendsThePlayerToLoginAndForgetsIt()
		{
			PlayerPrefs.SetString("User_Token", "no-such-token");
			PlayerPrefs.Save();

			FirstScene.Build(FirstScene.Server.GatewayUrl, keepStorage: true);

			ScenesUntil("Login");
			Assert.Empty(UserController.Instance.Token);
		}
	}
}
