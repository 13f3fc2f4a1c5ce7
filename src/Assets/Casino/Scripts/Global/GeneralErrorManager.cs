/*
 * Shows a full-screen error message over a mask, then closes it by itself after three seconds and
 * sends the player back to a safe scene. Open fills the text and starts a timed coroutine. While
 * the panel is active, Update keeps the shared connect-to-server panel closed so the two never
 * show together. The coroutine clears the shared reconnect flag before leaving the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.Scripts.Global
{
    public class GeneralErrorManager : MonoBehaviour
    {
        [SerializeField] public Text ErrorMessage;
        [SerializeField] public GameObject Mask;

        public void Open(string message)
        {
            ErrorMessage.text = message;
            gameObject.SetActive(true);
            Mask.SetActive(true);
            // There is no wait for a tap. Each call to Open starts another three-second coroutine,
            // and each one runs its own close and scene change.
            StartCoroutine( OnClickOK());
        }

        public void Update()
        {
            // Unity calls Update only while this object is active, so the connect panel is forced
            // shut only while the error is on screen.
            if (MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf)
            {
                MessageboxManager.Instance.connectToServerManager.Close();
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
            Mask.SetActive(false);
        }

        public IEnumerator OnClickOK()
        {
            Debug.Log("I am clicked");
            yield return new WaitForSeconds(3);
            MessageboxManager.Instance.isReconnect = false;
            Close();
            // The Login scene stays where it is. Lobby and Loading go back to Login. Any other
            // scene returns to the lobby through token login.
            if (!Application.loadedLevelName.Equals("Login"))
            {
                if (Application.loadedLevelName.Equals("Lobby") ||
                    Application.loadedLevelName.Equals("Loading"))
                {
                    SceneManager.Instance.EnterScene("Login");
                }
                else
                {
                    SceneManager.Instance.EnterLobbySceneWithTokenLogin();
                }
            }
        }
    }
}
