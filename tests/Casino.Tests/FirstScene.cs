using System;
using System.Collections;
using System.Reflection;
using AssetBundles;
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
			ForgetAssetBundles();
			PomeloClient.Instance.disconnect();
			if (!keepStorage) PlayerPrefs.DeleteAll();
			AppClient.AssetBundleURI = assets ?? "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/";
			AppClient.HttpGatewayEndpoint = gateway ?? "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/gateway";
			Scenes.Register();
			UnityHost.LoadScene("Init");
			UnityHost.Step();
			UnityHost.Step();
		}

		/// <summary>
		/// A new run has no asset bundle: the game's AssetBundleManager keeps its bundles, downloads
		/// and errors in statics, which outlive a test's restart, so they are emptied here.
		/// </summary>
		static void ForgetAssetBundles()
		{
			foreach (var field in typeof(AssetBundleManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				(field.GetValue(null) as IDictionary)?.Clear();
				(field.GetValue(null) as IList)?.Clear();
			}
			AssetBundleManager.AssetBundleManifestObject = null;
		}

		/// <summary>
		/// A start with no stored login, and the guest login of the Login scene, up to the lobby:
		/// against the shared server stand-in or the given one, which also serves the asset
		/// bundles and the Facebook profiles.
		/// </summary>
		public static void LogInAsGuest(GameServer.Server server = null)
		{
			server = server ?? Server;
			AppClient.FacebookProfileApi = server.GraphUrl + "{0}?access_token={1}";
			AppClient.FacebookProfilePicApi = server.GraphUrl + "{0}/picture?type=small";
			Build(server.GatewayUrl, assets: server.AssetBundleUrl);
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
