using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Casino.Tests
{
	/// <summary>
	/// The Lobby of the start example's scenes (Player.Scenes), reached by a login. Each login goes
	/// to a game-server stand-in of its own, so that the player starts afresh.
	/// </summary>
	static class LobbyScene
	{
		public static GameServer.Server Server { get; private set; }

		/// <summary>Lines of the server's log, one per request, since the login.</summary>
		static readonly List<string> Requests = new List<string>();

		/// <summary>A new player's guest login, up to the lobby, whose Start has run.</summary>
		public static LobbySceneManager LogIn()
		{
			Server?.Stop();
			Server = new GameServer.Server { TournamentTime = FirstScene.TournamentTime };
			Server.Start();
			lock (Requests) Requests.Clear();
			Server.Log = line => { lock (Requests) Requests.Add(line); };
			FirstScene.LogInAsGuest(Server);
			return Lobby;
		}

		/// <summary>A new start of the program with the stored token, which relogs the same player straight into the lobby.</summary>
		public static LobbySceneManager Restart()
		{
			FirstScene.Build(Server.GatewayUrl, true, Server.AssetBundleUrl);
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
