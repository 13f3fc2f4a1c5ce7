using System;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	public class PomeloClientTests
	{
		[Fact]
		public void EveryReplyReachesItsOwnRequestOnTheMainThreadOverThreeHundredRequests()
		{
			UnityHost.Reset();
			UnityHost.Build(() => new GameObject("Dispatcher").AddComponent<Dispatcher>());
			using var server = new LocalSocketServer((route, msg) => new JsonObject { ["code"] = 200, ["route"] = route, ["n"] = msg["n"] });
			bool connected = false;
			Dispatcher.Instance.Invoke(() => PomeloClient.Instance.Connect("127.0.0.1:" + server.Port, () => connected = true));
			Assert.True(UnityHost.RunUntil(() => connected));

			var replies = new Dictionary<int, JsonObject>();
			int mainThread = Environment.CurrentManagedThreadId;
			bool offMainThread = false;
			for (int n = 0; n < 300; n++)
			{
				int sent = n;
				PomeloClient.Instance.request("slot.route" + n % 7, new JsonObject { ["n"] = n }, data =>
				{
					offMainThread |= Environment.CurrentManagedThreadId != mainThread;
					replies[sent] = data;
				});
			}
			Assert.Empty(replies);

			Assert.True(UnityHost.RunUntil(() => replies.Count == 300));
			Assert.False(offMainThread);
			Assert.All(replies, r =>
			{
				Assert.Equal((long)r.Key, r.Value["n"]);
				Assert.Equal("slot.route" + r.Key % 7, r.Value["route"]);
			});
		}
	}
}
