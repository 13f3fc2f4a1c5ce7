using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Player.Scenes;

namespace Casino.Tests
{
	/// <summary>
	/// The Lobby scene as a test builds it, the scene file not being in the tree: LobbySceneManager
	/// with the objects it reads, and a tile prefab for each game of its map, the tile's lock and
	/// download marks hidden as a finished scene has them, with a jackpot displayer; blank art.
	/// Each login goes to a game-server stand-in of its own, so that the player starts afresh.
	/// </summary>
	static class LobbyScene
	{
		/// <summary>The number of games in LobbySceneManager's map, each with its tile prefab.</summary>
		const int Games = 23;

		public static GameServer.Server Server { get; private set; }

		/// <summary>Lines of the server's log, one per request, since the login.</summary>
		static readonly List<string> Requests = new List<string>();

		public static void Content()
		{
			var lobby = new GameObject("Lobby").AddComponent<LobbySceneManager>();
			lobby.GameTypeItemPrfbArray = Enumerable.Range(0, Games).Select(Tile).ToArray();
			Fill(lobby);
		}

		static GameObject Tile(int index)
		{
			var prefab = UnityHost.CreatePrefab("GameTypeItem" + index);
			var tile = prefab.AddComponent<GameTypeItem>();
			Add<GameTypeJackPotDisplayer>(tile, "JackPotDisplayer");
			Fill(tile);
			foreach (var mark in new Component[] { tile.lockBigImage, tile.lockSmallImage, tile.lockLevel, tile.DownloadIcon, tile.DownloadingProgressGroup.transform })
				mark.gameObject.SetActive(false);
			return prefab;
		}

		/// <summary>A new player's guest login, up to the lobby, whose Start has run.</summary>
		public static LobbySceneManager LogIn()
		{
			Server?.Stop();
			Server = new GameServer.Server { TournamentTime = FirstScene.TournamentTime };
			Server.Start();
			lock (Requests) Requests.Clear();
			Server.Log = line => { lock (Requests) Requests.Add(line); };
			FirstScene.LogInAsGuest(Server, Content);
			return Lobby;
		}

		/// <summary>A new start of the program with the stored token, which relogs the same player straight into the lobby.</summary>
		public static LobbySceneManager Restart()
		{
			FirstScene.Build(Server.GatewayUrl, true, Server.AssetBundleUrl);
			UnityHost.RegisterScene("Lobby", Content);
			if (!UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby")) throw new TimeoutException("no lobby after the token login");
			return Lobby;
		}

		static LobbySceneManager Lobby { get { return GameObject.Find("Lobby").GetComponent<LobbySceneManager>(); } }

		/// <summary>How many requests of the route the server has answered since the login.</summary>
		public static int Sent(string route)
		{
			lock (Requests) return Requests.Count(line => line == route || line.StartsWith(route + " "));
		}

		public static GameTypeItem[] Tiles(LobbySceneManager lobby)
		{
			return lobby.GameTypeItemGrid.GetComponentsInChildren<GameTypeItem>();
		}

		public static long Chips { get { return Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips; } }

		public static string ChipsText { get { return PlayerDataManager.Instance.ChipsText.text; } }
	}
}
