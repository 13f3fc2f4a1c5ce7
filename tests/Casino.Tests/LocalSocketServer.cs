using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleJson;

namespace Casino.Tests
{
	/// <summary>
	/// A game server's socket on 127.0.0.1: reads each text message as Protocol.encode framed it and answers
	/// {"id": id, "body": answer(route, msg)} with the id read back from the frame.
	/// </summary>
	sealed class LocalSocketServer : IDisposable
	{
		readonly HttpListener m_Listener = new HttpListener();
		readonly Func<string, JsonObject, JsonObject> m_Answer;
		public readonly ConcurrentQueue<string> Routes = new ConcurrentQueue<string>();
		public readonly int Port = ClosedPort();

		public LocalSocketServer(Func<string, JsonObject, JsonObject> answer)
		{
			m_Answer = answer;
			m_Listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			m_Listener.Start();
			Task.Run(Serve);
		}

		async Task Serve()
		{
			var context = await m_Listener.GetContextAsync();
			var ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
			var buffer = new byte[1 << 16];
			while (ws.State == WebSocketState.Open)
			{
				var received = await ws.ReceiveAsync(buffer, CancellationToken.None);
				if (received.MessageType == WebSocketMessageType.Close) return;
				// The header's bytes come as the characters 0-255.
				string frame = Encoding.UTF8.GetString(buffer, 0, received.Count);
				int id = frame[0] << 24 | frame[1] << 16 | frame[2] << 8 | frame[3];
				string route = frame.Substring(5, frame[4]);
				var msg = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(frame.Substring(5 + frame[4]));
				Routes.Enqueue(route);
				var reply = new JsonObject { ["id"] = id, ["body"] = m_Answer(route, msg) };
				await ws.SendAsync(Encoding.UTF8.GetBytes(reply.ToString()), WebSocketMessageType.Text, true, CancellationToken.None);
			}
		}

		public void Dispose() { m_Listener.Close(); }

		/// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
		public static int ClosedPort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
