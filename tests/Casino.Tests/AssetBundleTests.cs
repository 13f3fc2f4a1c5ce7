/*
 * Checks that a slot can be entered only as far as its download: after IsDownloaded reports
 * LightningLink, a second EnterSceneAsync ends with the Lobby as the active scene. A local socket
 * server answers every route with code 200 and empty economy data, and the only route it records
 * is the economy request.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	public class AssetBundleTests
	{
		[Fact]
		public void ASlotWhoseBundleCantBeHadSendsThePlayerBackToTheLobby()
		{
			FirstScene.Build();
			using var server = new LocalSocketServer((route, msg) => new JsonObject { ["code"] = 200, ["economy"] = new JsonObject(), ["slotEconomy"] = new JsonArray() });
			FirstScene.InFrame(() => PomeloClient.Instance.Connect("127.0.0.1:" + server.Port, null));
			Assert.True(UnityHost.RunUntil(() => PomeloClient.Instance.IsConnected()));
			var scenes = Assets.Casino.Scripts.Global.SceneManager.Instance;

			scenes.EnterSceneAsync("LightningLink");
			Assert.True(UnityHost.RunUntil(() => scenes.IsDownloaded("LightningLink")));
			// The first call is followed only until the slot counts as downloaded; this second
			// call is the one that tries to enter it.
			scenes.EnterSceneAsync("LightningLink");

			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby"));
			Assert.Equal(new[] { AppClient.GetEconomyRoute }, server.Routes);
		}
	}
}
