using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	public class MessageboxTests
	{
		[Fact]
		public void GeneralErrorShowsForThreeSecondsThenSendsTheLobbyToLogin()
		{
			FirstScene.Build();
			UnityHost.LoadScene("Lobby");
			var box = MessageboxManager.Instance.generalErrorManager;

			MessageboxManager.Instance.ShowGeneralError("Server error");

			Assert.True(box.gameObject.activeSelf);
			Assert.Equal("Server error", box.ErrorMessage.text);
			UnityHost.StepSeconds(2.9f);
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal("Lobby", UnityHost.ActiveScene);
			UnityHost.StepSeconds(0.2f);
			Assert.False(box.gameObject.activeSelf);
			Assert.Equal("Login", UnityHost.ActiveScene);
		}

		[Fact]
		public void AFailedReconnectTellsThePlayer()
		{
			FirstScene.Build();

			PomeloConnector.Instance.Execute(AppClient.GetEconomyRoute, new JsonObject(), data => { });

			Assert.True(MessageboxManager.Instance.isReconnect);
			Assert.True(MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf);
			Assert.True(UnityHost.RunUntil(() => MessageboxManager.Instance.generalErrorManager.gameObject.activeSelf));
			Assert.Equal("Sorry, We are not able to connect to the server.", MessageboxManager.Instance.generalErrorManager.ErrorMessage.text);
			UnityHost.Step();
			Assert.False(MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf);
		}
	}
}
