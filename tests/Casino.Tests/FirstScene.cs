using System;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using Player;
using UnityEngine;

namespace Casino.Tests
{
	/// <summary>The first scene as the start example builds it, pointed at the game-server stand-in or at a closed port.</summary>
	static class FirstScene
	{
		/// <summary>Where the tests' servers stop the tournaments' clock: five minutes into a period, so that a run crosses no period's end.</summary>
		public static readonly DateTime TournamentTime = DateTime.UtcNow.Date.AddMinutes(5);

		/// <summary>The game-server stand-in on a free port of this machine, shared by the tests that log in.</summary>
		public static readonly GameServer.Server Server = StartServer();

		static GameServer.Server StartServer()
		{
			var server = new GameServer.Server { TournamentTime = FirstScene.TournamentTime };
			server.Start();
			return server;
		}

		/// <summary>A start of the program; with keepStorage, what the last run persisted is still there.</summary>
		public static void Build(string gateway = null, bool keepStorage = false, string assets = null)
		{
			UnityHost.Reset();
			PomeloClient.Instance.disconnect();
			if (!keepStorage) PlayerPrefs.DeleteAll();
			AppClient.AssetBundleURI = assets ?? "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/";
			AppClient.HttpGatewayEndpoint = gateway ?? "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/gateway";
			Scenes.Register();
			UnityHost.RegisterBundledScene("LightningLink", () => { });
			UnityHost.LoadScene("Init");
			UnityHost.Step();
			UnityHost.Step();
		}

		/// <summary>
		/// A start with no stored login, and the guest login of the Login scene, up to the lobby:
		/// against the shared server stand-in or the given one, which also serves the asset
		/// bundles and the Facebook profiles; lobby is the Lobby scene's content, if the test builds it.
		/// </summary>
		public static void LogInAsGuest(GameServer.Server server = null, Action lobby = null)
		{
			server = server ?? Server;
			AppClient.FacebookProfileApi = server.GraphUrl + "{0}?access_token={1}";
			AppClient.FacebookProfilePicApi = server.GraphUrl + "{0}/picture?type=small";
			Build(server.GatewayUrl, assets: server.AssetBundleUrl);
			if (lobby != null) UnityHost.RegisterScene("Lobby", lobby);
			GameObject.Find("Login").SendMessage("OnClickGuestLoginButton");
			if (!UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby")) throw new TimeoutException("no lobby after the guest login");
		}

		/// <summary>Runs the action inside a frame, where game code runs.</summary>
		public static void InFrame(Action action)
		{
			Dispatcher.Instance.Invoke(action);
			UnityHost.Step();
		}
	}
}
