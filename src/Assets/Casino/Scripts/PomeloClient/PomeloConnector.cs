/*
 * MonoBehaviour front end to the Pomelo socket client. Connecting takes two steps. First an HTTP
 * call to the gateway, keyed by device id, returns a host and port that become ServerUrl. Only
 * then does the socket connect and send a login request, by Facebook id in Login or by the saved
 * token in Reconnect. Game code sends requests through Execute, which demands a live socket, and
 * ExecuteConnect, which filters failed replies. Instance and the client callbacks are set only in
 * Start, and the object survives scene loads.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using DG.Tweening;
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
    public class PomeloConnector : MonoBehaviour
    {
        private string ServerUrl;
        private PomeloClient pclient;
        private static PomeloConnector instance;
        public static PomeloConnector Instance => instance;

        void Awake()
        {

        }

        void Start()
        {
            // Wires the client's open, error and close events to the three handlers below before
            // Instance is published.
            pclient = PomeloClient.Instance;
            pclient.SetAction(() =>
            {
                this.ConnectionOpen();
            }, () =>
            {
                this.ConnectionError();
            }, () =>
            {
                this.ConnectionClosed();
            });
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }

        void Update()
        {

        }

        private string GetIP(string url)
        {
            url = url.Replace("http://", "");
            url = url.Replace("https://", "");
            Debug.Log("Get ip:" + url);
            if (url.StartsWith("192.168") || url.StartsWith("127.0.0.1") || url.StartsWith("10.0.0"))
            {
                return url;
            }
            try
            {
                var host = Dns.GetHostEntry(url);
                if (host.AddressList.Length > 0)
                {
                    return host.AddressList[0].ToString();
                }
            }
            catch
            {
                Debug.Log("Could not get IP for URL " + url);
            }
            return null;
        }      


        /// <summary>
        /// Coroutine that waits for the gateway reply. It stores ServerUrl as IP:port and then
        /// calls successCallback, so the connect code in the callback always sees the new URL. A
        /// reply that deserializes to null calls failCallback instead.
        /// </summary>
        IEnumerator HttpCall(Action successCallback, Action failCallback)
        {
            var url = AppClient.HttpGatewayEndpoint + "?deviceId=" + UserController.Instance.DeviceId;
            Debug.Log(url);
            WWW www = new WWW(url);
            yield return www;
            GatewayData data = JsonHelper.DeserializeObject<GatewayData>(www.text);
            if (data != null)
            {
                ServerUrl = GetIP(data.host) + ":" + data.port;

                successCallback();
            }
            else {
                failCallback();
            }            
        }


        public void InitSocketIo(Action callback, Action failedCallback)
        {
            StartCoroutine(HttpCall(callback, failedCallback));
        }

        public void Login(string facebookId, string deviceId, string facebookAccessToken)
        {          
            MessageboxManager.Instance.connectToServerManager.Open("connecting to server....");
            InitSocketIo(() =>
            {
                pclient.Connect(ServerUrl, () =>
                {
                    var msg = new JsonObject();
                    msg["facebookId"] = facebookId;
                    // deviceId is sent only when there is no Facebook id. Otherwise an empty
                    // string goes along with the Facebook id and token.
                    msg["deviceId"] = string.IsNullOrEmpty(facebookId) ? deviceId : "";
                    msg["facebookAccessToken"] = facebookAccessToken;
                    Debug.Log("Facebook id:" + facebookId);
                    Debug.Log("Device Id:" + deviceId);

                    ExecuteConnect(AppClient.ConnectorLoginRoute, msg, data =>
                    {
                        UserController.Instance.RegisterUser(data);
                        AnalyticsManager.LogLogin(!string.IsNullOrEmpty(UserController.Instance.FacebookId));
                        SceneManager.Instance.EnterLobbyScene();
                    });
                    // The connecting box closes as soon as the login request is sent, before the
                    // reply arrives. The reply handler then registers the user and opens the
                    // lobby.
                    MessageboxManager.Instance.connectToServerManager.Close();
                });
            }, () =>
            {

                MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
            });
        }

        /// <summary>
        /// If the socket is already up, the optional action runs at once and no login is sent.
        /// Otherwise it goes through the gateway and logs in with the saved token, and having no
        /// token sends the player back to the Login scene.
        /// </summary>
        public void Reconnect(Action action = null)
        {
            MessageboxManager.Instance.connectToServerManager.Open("connecting to server....");
            if (pclient.IsConnected())
            {
                if (action != null)
                {
                    action();
                }

                return;
            }
            InitSocketIo(() =>
            {
                Debug.Log("Start connecting to slot server");
                pclient.Connect(ServerUrl, () =>
                {
                    MessageboxManager.Instance.connectToServerManager.Close();
                    if (string.IsNullOrEmpty(UserController.Instance.Token))
                    {
                        SceneManager.Instance.EnterScene("Login");
                        MessageboxManager.Instance.Close();
                        return;
                    }

                    var msg = new JsonObject();
                    msg["token"] = UserController.Instance.Token;
                    ExecuteConnect(AppClient.ConnectorTokenLoginRoute, msg, data =>
                    {
                        // An invalid token or any other non-OK reply drops the saved user, so the next
                        // reconnect goes straight to Login.
                        if (Code.GetCode(data) == (int)Code.LogicErrorCode.FA_TOKEN_INVALID || !Code.IsOK(data))
                        {
                            UserController.Instance.ClearUser();
                            SceneManager.Instance.EnterScene("Login");
                        }
                        else
                        {
                            UserController.Instance.RegisterUser(data);
                            AnalyticsManager.LogLogin(!string.IsNullOrEmpty(UserController.Instance.FacebookId));
                            // A supplied action replaces the scene change. The lobby is entered
                            // only when there is no action and the current scene is Loading.
                            if (action != null)
                            {
                                action();
                                return;
                            }

                            if (Application.loadedLevelName.Equals("Loading"))
                            {
                                SceneManager.Instance.EnterLobbyScene();
                            }
                        }
                    });
                });
            }, () =>
            {
                // A gateway failure here offers the reconnect prompt, where Login shows a general
                // error.
                Debug.Log("I should be handled here");
                MessageboxManager.Instance.ReconnectToServer();
            });
        }

        public bool IsConnected()
        {
            return pclient.IsConnected();
        }

        public void Disconnect()
        {
            pclient.disconnect();
        }

        /// <summary>
        /// Unlike Execute, this skips the connection check,
        /// because it is used during login while the socket is fresh.
        /// </summary>
        public void ExecuteConnect(string route, JsonObject msg, Action<JsonObject> action)
        {
            pclient.request(route, msg, data =>
            {
                Debug.Log("Server returned data:" + data);
                // Replies that are neither OK nor a logical error show a general error, and the
                // action is not called. Logical errors still reach the action, which is how
                // Reconnect sees FA_TOKEN_INVALID.
                if (!Code.IsOK(data) && !Code.IsLogicalError(data))
                {
                    MessageboxManager.Instance.ShowGeneralError(data.ToString());
                    return;
                }
                action(data);
            });
        }

        /// <summary>
        /// Without a live socket the request is dropped, not queued. The player gets the reconnect
        /// prompt and the caller's action never runs.
        /// </summary>
        public void Execute(string route, JsonObject msg, Action<JsonObject> action)
        {
            if (!IsConnected())
            {
                MessageboxManager.Instance.ReconnectToServer();
                return;
            }
            ExecuteConnect(route, msg, action);
        }

        public void ConnectionOpen()
        {
            Debug.Log("Pomelo connector client open");

        }

        /// <summary>
        /// A close only disconnects and shows no prompt. An error below also asks the player to
        /// reconnect.
        /// </summary>
        public void ConnectionClosed()
        {
            Debug.Log("Pomelo connector client close");
            Disconnect();
        }

        public void ConnectionError()
        {
            Debug.Log("Pomelo connector client has an error");
            this.Disconnect();
            MessageboxManager.Instance.ReconnectToServer();
        }
    }
}
