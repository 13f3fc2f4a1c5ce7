// Stand-in for the game's server: the HTTP gateway (GET /gateway?deviceId=), the slots' asset
// bundles (GET /assetbundle/<name>), their pay table pictures, blank (GET /playtable/<slotId>.png),
// the players' Facebook profiles in place of Facebook's Graph API (GET /graph/<facebookId>) and the WebSocket that the client's PomeloClient speaks, all on one
// 127.0.0.1 port. A request is one text message: 4 bytes of request id (big-endian), 1 byte of
// route length, the route, then the JSON body, the header bytes carried as characters 0-255; the
// reply is {"id": id, "body": {...}}.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		HttpListener listener;
		readonly List<WebSocket> sockets = new List<WebSocket>();
		readonly object gate = new object();

		public int Port { get; private set; }

		public string GatewayUrl { get { return "http://127.0.0.1:" + Port + "/gateway"; } }

		/// <summary>The folder of the slots' asset bundles, which the client appends a bundle's name to.</summary>
		public string AssetBundleUrl { get { return "http://127.0.0.1:" + Port + "/assetbundle/"; } }

		/// <summary>Where the Facebook profiles of the players are read: the folder of Facebook's Graph API, which the client appends an id to.</summary>
		public string GraphUrl { get { return "http://127.0.0.1:" + Port + "/graph/"; } }

		/// <summary>The folder of the slots' pay table pictures, which the client appends a SlotID and ".png" to.</summary>
		public string PlayTableUrl { get { return "http://127.0.0.1:" + Port + "/playtable/"; } }

		/// <summary>Gets a line per request; null keeps the server quiet.</summary>
		public Action<string> Log { get; set; }

		/// <summary>Listens on 127.0.0.1:port; 0 picks a free port.</summary>
		public void Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Accept);
		}

		/// <summary>Stops listening and drops every open socket, which the client sees as closed.</summary>
		public void Stop()
		{
			listener.Close();
			lock (gate)
			{
				foreach (var socket in sockets)
				{
					socket.Abort();
				}
				sockets.Clear();
			}
		}

		async Task Accept()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(context));
			}
		}

		async Task Serve(HttpListenerContext context)
		{
			try
			{
				if (context.Request.IsWebSocketRequest)
				{
					var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
					lock (gate) sockets.Add(socket);
					await Talk(socket);
					return;
				}
				var response = context.Response;
				if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/gateway")
				{
					Log?.Invoke("GET /gateway deviceId=" + context.Request.QueryString["deviceId"]);
					var bytes = Encoding.UTF8.GetBytes(new JObject { ["host"] = "127.0.0.1", ["port"] = Port }.ToString(Formatting.None));
					response.ContentType = "application/json";
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				else if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/assetbundle/")
					&& AssetBundle(context.Request.Url.AbsolutePath.Substring("/assetbundle/".Length)) is string bundle)
				{
					Log?.Invoke("GET " + context.Request.Url.AbsolutePath);
					var bytes = Encoding.UTF8.GetBytes(bundle);
					response.ContentLength64 = bytes.Length;
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				else if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/graph/")
					&& Profile(context.Request.Url.AbsolutePath.Substring("/graph/".Length)) is JObject profile)
				{
					Log?.Invoke("GET " + context.Request.Url.AbsolutePath);
					var bytes = Encoding.UTF8.GetBytes(profile.ToString(Formatting.None));
					response.ContentType = "application/json";
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				else if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith("/playtable/"))
				{
					// A pay table picture: blank, the art not being in the tree.
					Log?.Invoke("GET " + context.Request.Url.AbsolutePath);
					response.ContentType = "image/png";
				}
				else
				{
					response.StatusCode = 404;
				}
				response.Close();
			}
			catch (Exception e)
			{
				Log?.Invoke("connection failed: " + e.Message);
			}
		}

		/// <summary>
		/// An asset bundle as the engine stand-in reads one: "AssetBundles" is the manifest, and a
		/// bundle per slot scene (its name in lower case) holds its scene. Null for any other name.
		/// </summary>
		static string AssetBundle(string name)
		{
			var scenes = new List<string>();
			for (int i = 0; i < Economy.Slots.GetLength(0); i++)
			{
				scenes.Add(Economy.Slots[i, 1]);
			}
			if (name == "AssetBundles")
			{
				return "manifest";
			}
			return scenes.Find(scene => scene.ToLowerInvariant() == name);
		}

		/// <summary>The Facebook profile of a player who logged in with that Facebook id, as the Graph API answers it; null for any other.</summary>
		JObject Profile(string facebookId)
		{
			lock (gate)
			{
				var player = players.Find(p => p.FacebookId.Length > 0 && p.FacebookId == facebookId);
				return player == null ? null : new JObject { ["id"] = facebookId, ["name"] = player.Name };
			}
		}

		/// <summary>One socket: each text message is a request, answered in order.</summary>
		async Task Talk(WebSocket socket)
		{
			var session = new Session();
			var buffer = new byte[8192];
			var message = new List<byte>();
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					var part = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (part.MessageType == WebSocketMessageType.Close)
					{
						await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						break;
					}
					message.AddRange(new ArraySegment<byte>(buffer, 0, part.Count));
					if (!part.EndOfMessage)
					{
						continue;
					}
					string reply = Answer(session, Encoding.UTF8.GetString(message.ToArray()));
					message.Clear();
					if (reply != null)
					{
						await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(reply)), WebSocketMessageType.Text, true, CancellationToken.None);
					}
				}
			}
			catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
			{
			}
			finally
			{
				lock (gate) sockets.Remove(socket);
				socket.Dispose();
			}
		}

		/// <summary>Decodes one request and returns the reply text, or null for a message too short to carry a header.</summary>
		string Answer(Session session, string message)
		{
			if (message.Length < 5 || message.Length < 5 + message[4])
			{
				Log?.Invoke("bad message: " + message);
				return null;
			}
			int id = (message[0] << 24) | (message[1] << 16) | (message[2] << 8) | message[3];
			string route = message.Substring(5, message[4]);
			string text = message.Substring(5 + message[4]);
			JObject body;
			lock (gate)
			{
				try
				{
					body = Handle(session, route, text.Trim().Length == 0 ? new JObject() : JObject.Parse(text));
				}
				catch (Exception e)
				{
					body = Fail(e.GetType().Name + ": " + e.Message);
				}
			}
			Log?.Invoke(route + " #" + id + " player " + (session.Player?.Id.ToString() ?? "-") + ": " + body["code"]
				+ (body["message"] != null ? " " + body["message"] : ""));
			return new JObject { ["id"] = id, ["body"] = body }.ToString(Formatting.None);
		}

		/// <summary>A reply the client shows as a general error.</summary>
		static JObject Fail(string message)
		{
			return new JObject { ["code"] = 500, ["message"] = message };
		}

		static JObject Ok()
		{
			return new JObject { ["code"] = 200 };
		}

		/// <summary>The socket's logged-in player, set by login and tokenLogin.</summary>
		class Session
		{
			public Player Player;
		}
	}
}
