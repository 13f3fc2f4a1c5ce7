/*
 * Overlay that shows a connection message and spins a loading image while its GameObject is
 * active; Open shows it and Close hides it.
 */
using Assets.Casino.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.Scripts.Global
{
    public class ConnectToServerManager : MonoBehaviour
    {
        public float speed = 60.0f;
        public Text ErrorMessage;
        public Image Loading;
        public GameObject Mask;

        public void Open(string message = "")
        {
            ErrorMessage.text = message;
            this.gameObject.SetActive(true);
        }

        private void Update()
        {
            // Rotates about the negative z axis at speed degrees per second, so 60 gives one full
            // turn every 6 seconds.
            Loading.transform.Rotate(new Vector3(0, 0, -1), speed * Time.deltaTime);
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }
    }
}
