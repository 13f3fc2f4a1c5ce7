/*
 * Drives scene flow and shared audio. Start sets up push notifications, Facebook and the asset
 * bundle manager. On the first frame, Update sends the player to Login or, if a token is stored,
 * reconnects, fetches the economy and opens the Lobby. EnterSceneAsync shows the Loading scene,
 * then loads the target from a downloaded bundle or from the build while updating loadProgress and
 * bundleDownloadProgress. When the load finishes, it starts or stops background music by scene.
 * For a scene in remoteSceneMap that is not yet downloaded, EnterSceneAsync only starts the
 * download, so it must be called again once IsDownloaded reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.PomeloClient;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Casino.Scripts.Global
{
    public class SceneManager : MonoBehaviour
    {
        private DateTime pauseTime = DateTime.UtcNow;
        private int allowPauseInMinutes = 120;

        /// <summary>
        /// Only the keys are read, through ContainsKey. A listed scene loads from the asset bundle
        /// named by its lowercased name.
        /// </summary>
        public Dictionary<string, bool> remoteSceneMap = new Dictionary<string, bool>()
        {
            {"DavinciDiamond3", true},
            {"LightningLinkBigWheel", true},
            {"LightningLink", true},
        };

        private bool RunAtFirstFrame = true;

        private static SceneManager instance;

        public static SceneManager Instance
        {
            get { return instance; }
        }

        public AudioClip bgm;
        public AudioClip chrismas_bgm;

        public AudioSource GoldIncreaseSound;

        public AudioSource GoldIncreaseEndSound;
        public AudioSource ClickButtonSound;

        public float loadProgress;
        public float bundleDownloadProgress;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(this);
            Debug.Log("Init completed!");
            LocalNotification.ClearNotifications();
        }

        /// <summary>
        /// The source URL must be set before AssetBundleManager.Initialize. When Initialize returns
        /// a request, this coroutine waits for it to finish.
        /// </summary>
        IEnumerator Initialize()
        {
            AssetBundleManager.SetSourceAssetBundleURL(AppClient.AssetBundleURI);
            var request = AssetBundleManager.Initialize();
            if (request != null)
            {
                yield return StartCoroutine(request);
            }
        }

        void Start()
        {
            // The Amazon build registers with its own OneSignal app id and every other store uses
            // the shared one. Both show notifications that arrive while the app is in focus.
            if (AppClient.StoreType == AppClient.amazon)
            {
                OneSignal.StartInit("YOUR_ONESIGNAL_AMAZON_APP_ID", null)
                    .HandleNotificationOpened(HandleNotificationOpened)
                    .EndInit();

                OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            }
            else
            {
                OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
                    .HandleNotificationOpened(HandleNotificationOpened)
                    .EndInit();

                OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            }

            Facebook.Unity.FB.Init();
            StartCoroutine(Initialize());
        }

        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }

        void Update()
        {
            // This runs on the first frame only, after the Start methods of objects active at
            // launch, so UserController.Start has already loaded the stored token.
            if (RunAtFirstFrame)
            {
                Debug.Log("Token present:" + !string.IsNullOrEmpty(UserController.Instance.Token));
                AnalyticsManager.LogLogin(!string.IsNullOrEmpty(UserController.Instance.FacebookId));
                if (string.IsNullOrEmpty(UserController.Instance.Token))
                {
                    EnterScene("Login");
                }
                else
                {
                    //Try to relogin
                    EnterLobbySceneWithTokenLogin();
                }
            }

            RunAtFirstFrame = false;
        }

        /// <summary>
        /// Reconnects with the stored session, then requests the economy and registers it, so
        /// EconomyController holds it before the Lobby loads.
        /// </summary>
        public void EnterLobbySceneWithTokenLogin()
        {
            PomeloConnector.Instance.Reconnect(() =>
            {
                PomeloConnector.Instance.Execute(AppClient.GetEconomyRoute, new SimpleJson.JsonObject(),
                    (SimpleJson.JsonObject economy) =>
                    {
                        EconomyController.Instance.RegisterEconomy(economy);
                        EnterSceneAsync("Lobby");
                    });
            });
        }

        public void EnterLobbyScene()
        {
            // The Loading scene is shown at once, and the Lobby is loaded only after the economy
            // reply is registered.
            EnterScene("Loading");
            PomeloConnector.Instance.Execute(AppClient.GetEconomyRoute, new SimpleJson.JsonObject(),
                (SimpleJson.JsonObject data) =>
                {
                    EconomyController.Instance.RegisterEconomy(data);
                    EnterSceneAsync("Lobby");
                });
        }

        private void PlayBG()
        {
            // Both bounds are fixed millisecond offsets from the Unix epoch compared with UtcNow.
            // The seasonal track plays only inside that window, and bgm plays otherwise.
            var start = new DateTime(1970, 1, 1).AddMilliseconds(Convert.ToInt64(1544597726000));
            var end = new DateTime(1970, 1, 1).AddMilliseconds(Convert.ToInt64(1546757726000));
            if (start <= DateTime.UtcNow && DateTime.UtcNow <= end)
            {
                AudioManager.Instance.PlayBG(chrismas_bgm);
            }
            else
            {
                AudioManager.Instance.PlayBG(bgm);
            }
        }

        public void EnterScene(string sceneName)
        {
            // A request for the scene already loaded is ignored. Background music starts here only
            // for Login.
            if (!Application.loadedLevelName.Equals(sceneName))
            {
                if (sceneName.Equals("Login"))
                {
                    PlayBG();
                }

                Application.LoadLevel(sceneName);
            }
        }

        public bool IsRemoteResource(string sceneName)
        {
            return remoteSceneMap.ContainsKey(sceneName);
        }

        public bool IsDownloaded(string sceneName)
        {
            return AssetBundleManager.IsDownloaded(sceneName.ToLower());
        }

        public void DownloadAsset(string sceneName)
        {
            AssetBundleManager.LoadAssetBundle(sceneName.ToLower(), false);
        }

        public float GetDownloadProgress(string sceneName)
        {
            return AssetBundleManager.GetProgress(sceneName.ToLower());
        }

        public void EnterSceneAsync(string sceneName)
        {
            loadProgress = 0f;
            bundleDownloadProgress = 0f;
            // A remote scene without its bundle only starts the download; nothing is loaded on
            // this call.
            if (remoteSceneMap.ContainsKey(sceneName) && !IsDownloaded(sceneName))
            {
                DownloadAsset(sceneName);
                return;
            }

            Application.LoadLevel("Loading");
            Debug.Log("Enter scene:" + sceneName);

            // Any scene other than these four counts as a slot entry and lowers
            // UserController.EnterSlotCount.
            if (!sceneName.Equals("Loading") && !sceneName.Equals("Lobby") &&
                !sceneName.Equals("Login") && !sceneName.Equals("Init"))
            {
                Debug.Log("Reduce 1");
                UserController.Instance.EnterSlotCount--;
            }

            StartCoroutine(loadAsync(sceneName));
        }

        /// <summary>
        /// When bundle progress is negative, loadProgress follows the level load and never moves
        /// backwards. Otherwise the download fills 90 percent of the bar, so a half-finished
        /// download shows 0.45.
        /// </summary>
        private void SetDownloadProgress(string assetBundleName, float progress)
        {
            var downloadProgress = AssetBundleManager.GetProgress(assetBundleName);
            if (downloadProgress < 0)
            {
                loadProgress = progress >= loadProgress ? progress : loadProgress;
            }
            else
            {
                bundleDownloadProgress = downloadProgress;
                loadProgress = downloadProgress * 0.9f;
            }
        }

        private IEnumerator loadAsync(string levelName)
        {
            // Waits half a second after the Loading scene is requested before starting the target
            // load.
            yield return new WaitForSeconds(0.5f);

            if (remoteSceneMap.ContainsKey(levelName))
            {
                var request = AssetBundleManager.LoadLevelAsync(levelName.ToLower(), levelName, false);

                // If the bundle manager returns no request, the player goes back to the Lobby.
                if (request == null)
                {
                    Debug.Log("Failed to load remote resource, enter lobby:" + levelName);
                    EnterLobbyScene();
                    yield break;
                }

                while (!request.IsDone())
                {
                    // Yielding a bool waits one frame, so progress is sampled once per frame until
                    // the request is done.
                    yield return request.IsDone();
                    SetDownloadProgress(levelName.ToLower(), request.Progress());
                    Debug.Log("loading progress: " + request.Progress());
                }

                yield return StartCoroutine(request);
            }
            else
            {
                var operation = Application.LoadLevelAsync(levelName);
                while (!operation.isDone)
                {
                    yield return operation.isDone;
                    loadProgress = operation.progress;
                }
            }

            Debug.Log("Load scene:" + levelName + " completed!");

            // Lobby and Login keep background music, starting it after clearing sound effects if
            // none is playing, and Lobby also closes any open message box. Every other scene stops
            // the background music.
            if (levelName.Equals("Lobby") || levelName.Equals("Login"))
            {
                if (levelName.Equals("Lobby"))
                {
                    MessageboxManager.Instance.Close();
                }

                if (!AudioManager.Instance.IsBGPlaying())
                {
                    Debug.Log("Play background music");
                    AudioManager.Instance.ClearAllSoundEffect();
                    PlayBG();
                }
            }
            else
            {
                AudioManager.Instance.StopBG();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                AnalyticsManager.LogUnpauseApp();
            }
        }

        public void StopAutoSpin()
        {
            var doubleDiamond = FindObjectsOfType(typeof(DoubleDiamond)) as DoubleDiamond[];
            // Acts only when exactly one DoubleDiamond exists.
            if (doubleDiamond.Length == 1)
            {
                doubleDiamond[0].StopAutoSpin();
            }
        }

        public void GeneralClickButtonSound()
        {
            ClickButtonSound.Play();
        }

        /// <summary>
        /// Plays the rising gold sound, then after time seconds (2 by default) stops it and plays
        /// the end sound.
        /// </summary>
        public void GeneralGoldIncreaseSound(int time = 2)
        {
            GoldIncreaseSound.Play();
            StartCoroutine(EndGoldIncreaseSound(time));
        }

        private IEnumerator EndGoldIncreaseSound(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            GoldIncreaseSound.Stop();
            GoldIncreaseEndSound.Play();
        }
    }
}
