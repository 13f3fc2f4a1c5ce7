using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;

namespace Assets.Casino.Scripts.Global
{
    /// <summary>
    /// Holds the app-wide boxes (connecting to server, general error) and the reconnect that a lost
    /// socket starts. Instance is set in Awake and kept across scene loads.
    /// </summary>
    public class MessageboxManager : MonoBehaviour
    {
        public static MessageboxManager Instance { get; private set; }

        public ConnectToServerManager connectToServerManager;
        public GeneralErrorManager generalErrorManager;

        /// <summary>
        /// True from ReconnectToServer until the socket is up again or the boxes are closed.
        /// </summary>
        public bool isReconnect;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }

        void Update()
        {
            if (isReconnect && PomeloConnector.Instance.IsConnected())
            {
                isReconnect = false;
            }
        }

        public void ShowGeneralError(string message)
        {
            Debug.Log("General error: " + message);
            generalErrorManager.Open(message);
        }

        /// <summary>
        /// Reconnects through PomeloConnector; called again while that reconnect is under way means
        /// it failed, so the player is told, and the error box routes them on.
        /// </summary>
        public void ReconnectToServer()
        {
            if (isReconnect)
            {
                ShowGeneralError("Sorry, We are not able to connect to the server.");
                return;
            }

            isReconnect = true;
            PomeloConnector.Instance.Reconnect();
        }

        public void Close()
        {
            isReconnect = false;
            connectToServerManager.Close();
            generalErrorManager.Close();
        }
    }
}
