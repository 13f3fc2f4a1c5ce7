using System;
using System.Collections.Concurrent;
using System.Threading;
using Assets.Casino.Scripts.Common;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The start example: it plays the host's part that Unity's player plays on a phone. It points
	/// the game at a gateway, an asset-bundle folder, the Facebook profiles and the pay tables on this
	/// machine (--gateway, --assets, --graph, --playtable, or CASINO_GATEWAY, CASINO_ASSETS,
	/// CASINO_GRAPH, CASINO_PLAYTABLE), loads the first
	/// scene and runs frames. A line typed as
	/// "&lt;object&gt; &lt;method&gt;" sends that message to the object, as a button's click would;
	/// "press &lt;object&gt;" and "release &lt;object&gt;" put a finger on it and lift it (its
	/// EventTrigger's PointerDown and PointerUp); "key &lt;KeyCode&gt;" presses the key for a
	/// frame; "quit" ends the run.
	/// </summary>
	static class Program
	{
		/// <summary>The key that a "key" line holds down for one frame.</summary>
		static KeyCode? s_Key;

		static void Main(string[] args)
		{
			string gateway = Environment.GetEnvironmentVariable("CASINO_GATEWAY") ?? "http://127.0.0.1:5001/gateway";
			string assets = Environment.GetEnvironmentVariable("CASINO_ASSETS") ?? "http://127.0.0.1:5001/assetbundle/";
			string graph = Environment.GetEnvironmentVariable("CASINO_GRAPH") ?? "http://127.0.0.1:5001/graph/";
			string playTable = Environment.GetEnvironmentVariable("CASINO_PLAYTABLE") ?? "http://127.0.0.1:5001/playtable/";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--gateway") gateway = args[i + 1];
				if (args[i] == "--assets") assets = args[i + 1];
				if (args[i] == "--graph") graph = args[i + 1];
				if (args[i] == "--playtable") playTable = args[i + 1];
			}
			AppClient.HttpGatewayEndpoint = gateway;
			AppClient.AssetBundleURI = assets;
			AppClient.FacebookProfileApi = graph + "{0}?access_token={1}";
			AppClient.FacebookProfilePicApi = graph + "{0}/picture?type=small";
			AppClient.PlayTableURI = playTable;
			Console.WriteLine("[player] gateway " + gateway + "; type \"<object> <method>\", \"press <object>\", \"release <object>\", \"key <KeyCode>\" or \"quit\"");

			var lines = new ConcurrentQueue<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
			}) { IsBackground = true }.Start();

			Scenes.Register();
			UnityHost.LoadScene("Init");
			UnityHost.Run(() =>
			{
				if (s_Key != null) UnityHost.SetKey(s_Key.Value, false);
				s_Key = null;
				while (lines.TryDequeue(out var line)) Send(line.Trim());
				return true;
			});
		}

		static void Send(string line)
		{
			var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 1 && parts[0] == "quit")
			{
				UnityHost.Quit();
				return;
			}
			if (parts.Length == 2 && parts[0] == "key" && Enum.TryParse(parts[1], out KeyCode key))
			{
				UnityHost.SetKey(key, true);
				s_Key = key;
				return;
			}
			bool pointer = parts.Length == 2 && (parts[0] == "press" || parts[0] == "release");
			var target = parts.Length == 2 ? GameObject.Find(parts[pointer ? 1 : 0]) : null;
			if (target == null)
			{
				Console.WriteLine("[player] no active object for \"" + line + "\"");
				return;
			}
			if (!pointer)
				target.SendMessage(parts[1]);
			else if (parts[0] == "press")
				UnityHost.PointerDown(target);
			else
				UnityHost.PointerUp(target);
		}
	}
}
