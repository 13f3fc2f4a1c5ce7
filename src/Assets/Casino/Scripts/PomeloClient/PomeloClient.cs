using SimpleJson;
using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
    /// <summary>
    /// One WebSocket to the game server. Each request is one text message framed by
    /// Protocol.encode; the server answers each with one text message {"id": id, "body": {...}}.
    /// Replies and the open, error and close actions are posted to the main thread's context
    /// captured in Connect, so game code gets them on a later frame.
    /// </summary>
    public class PomeloClient
    {
        private static PomeloClient instance;
        public static PomeloClient Instance => instance ?? (instance = new PomeloClient());

        private ClientWebSocket socket;
        private SynchronizationContext mainThread;
        private Task sending = Task.CompletedTask;
        private int reqId = 1;
        private readonly Dictionary<int, Action<JsonObject>> callbacks = new Dictionary<int, Action<JsonObject>>();
        private Action onOpen;
        private Action onError;
        private Action onClose;

        public void SetAction(Action open, Action error, Action close)
        {
            onOpen = open;
            onError = error;
            onClose = close;
        }

        /// <summary>
        /// Opens ws://host:port/ in place of any socket already open; connected runs after the
        /// open action. Must be called on the main thread.
        /// </summary>
        public void Connect(string url, Action connected)
        {
            disconnect();
            mainThread = SynchronizationContext.Current;
            var ws = new ClientWebSocket();
            socket = ws;
            Task.Run(async () =>
            {
                try
                {
                    await ws.ConnectAsync(new Uri("ws://" + url + "/"), CancellationToken.None);
                }
                catch (Exception e)
                {
                    Debug.Log("Pomelo connect to " + url + " failed: " + e.GetBaseException().Message);
                    Post(ws, onError);
                    return;
                }
                Post(ws, () =>
                {
                    onOpen?.Invoke();
                    connected?.Invoke();
                });
                await Receive(ws);
            });
        }

        public bool IsConnected()
        {
            return socket != null && socket.State == WebSocketState.Open;
        }

        /// <summary>
        /// Drops the socket and the pending callbacks; no close action follows.
        /// </summary>
        public void disconnect()
        {
            var ws = socket;
            socket = null;
            lock (callbacks)
            {
                callbacks.Clear();
            }
            ws?.Abort();
            ws?.Dispose();
        }

        public void request(string route, JsonObject msg, Action<JsonObject> action)
        {
            var ws = socket;
            if (ws == null)
            {
                Debug.Log("Pomelo request " + route + " dropped: not connected");
                return;
            }
            int id = reqId++;
            var frame = Encoding.UTF8.GetBytes(Protocol.encode(id, route, msg));
            lock (callbacks)
            {
                callbacks[id] = action;
                // One send at a time on a socket, in the order of the requests.
                sending = sending.ContinueWith(_ => ws.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap()
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted) Post(ws, onError);
                    });
            }
        }

        private async Task Receive(ClientWebSocket ws)
        {
            var buffer = new byte[8192];
            var message = new List<byte>();
            try
            {
                while (true)
                {
                    var result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        Post(ws, onClose);
                        return;
                    }
                    message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                    if (!result.EndOfMessage) continue;
                    OnMessage(ws, Encoding.UTF8.GetString(message.ToArray()));
                    message.Clear();
                }
            }
            catch (Exception e)
            {
                Debug.Log("Pomelo socket failed: " + e.GetBaseException().Message);
                Post(ws, onError);
            }
        }

        private void OnMessage(ClientWebSocket ws, string text)
        {
            var reply = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(text);
            int id = Convert.ToInt32(reply["id"]);
            Action<JsonObject> action;
            lock (callbacks)
            {
                if (!callbacks.TryGetValue(id, out action)) return;
                callbacks.Remove(id);
            }
            Post(ws, () => action((JsonObject)reply["body"]));
        }

        /// <summary>
        /// Runs the action on the main thread unless its socket has been replaced or dropped since.
        /// </summary>
        private void Post(ClientWebSocket ws, Action action)
        {
            if (action == null) return;
            mainThread.Post(_ =>
            {
                if (socket == ws) action();
            }, null);
        }
    }
}
