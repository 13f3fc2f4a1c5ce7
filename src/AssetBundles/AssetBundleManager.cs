using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles
{
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
            : base(bundleName, assetName, type)
        {
        }

        /// <summary>
        /// Returns true while the manifest request is pending. Once it finishes, the manifest is
        /// published on AssetBundleManager and false stops further updates.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // A new entry counts its first user, so the count starts at 1 rather than 0.
            m_ReferencedCount = 1;
        }
    }

    /// <summary>
    /// Downloads asset bundles with WWW from the source URL (the bundle's name appended) and keeps
    /// them loaded. Initialize loads the manifest first; bundles are downloaded only after it. A download that fails is kept as an error until
    /// LoadLevelAsync has answered null for it.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        const string ManifestAssetBundleName = "AssetBundles";

        static AssetBundleManager s_Instance;
        static string m_BaseDownloadingURL = "";
        static AssetBundleManifest m_AssetBundleManifest;
        static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
        static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
        static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

        public static AssetBundleManifest AssetBundleManifestObject
        {
            set { m_AssetBundleManifest = value; }
        }

        public static void SetSourceAssetBundleURL(string url)
        {
            m_BaseDownloadingURL = url;
        }

        /// <summary>
        /// Starts the download of the manifest; the operation is done once it is loaded or failed.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (s_Instance == null)
            {
                var go = new GameObject("AssetBundleManager");
                s_Instance = go.AddComponent<AssetBundleManager>();
                DontDestroyOnLoad(go);
            }

            LoadAssetBundle(ManifestAssetBundleName, true);
            var operation = new AssetBundleLoadManifestOperation(ManifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
            m_InProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// True once the bundle's download has ended, loaded or failed.
        /// </summary>
        public static bool IsDownloaded(string assetBundleName)
        {
            return m_LoadedAssetBundles.ContainsKey(assetBundleName) || m_DownloadingErrors.ContainsKey(assetBundleName);
        }

        /// <summary>
        /// The progress of the bundle's download, or -1 when none is running.
        /// </summary>
        public static float GetProgress(string assetBundleName)
        {
            WWW download;
            return m_DownloadingWWWs.TryGetValue(assetBundleName, out download) ? download.progress : -1;
        }

        /// <summary>
        /// Starts the download of the bundle, unless loaded or under way.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            if (!isLoadingAssetBundleManifest && m_AssetBundleManifest == null)
            {
                m_DownloadingErrors[assetBundleName] = "Can't load " + assetBundleName + ": the asset bundle manifest is not loaded";
                return;
            }

            if (m_LoadedAssetBundles.ContainsKey(assetBundleName) || m_DownloadingWWWs.ContainsKey(assetBundleName))
                return;

            m_DownloadingErrors.Remove(assetBundleName);
            m_DownloadingWWWs.Add(assetBundleName, new WWW(m_BaseDownloadingURL + assetBundleName));
        }

        /// <summary>
        /// The bundle once it is loaded, else null, with the error of a failed download.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            LoadedAssetBundle bundle = null;
            if (!m_DownloadingErrors.TryGetValue(assetBundleName, out error))
                m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        /// <summary>
        /// Loads the level from its bundle, downloading the bundle first if need be; null when the
        /// bundle can't be had, and its error is then forgotten, so that the next load tries again.
        /// </summary>
        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            string error;
            if (!m_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                LoadAssetBundle(assetBundleName, false);
                m_DownloadingErrors.TryGetValue(assetBundleName, out error);
            }

            if (error != null)
            {
                Debug.LogError(error);
                m_DownloadingErrors.Remove(assetBundleName);
                return null;
            }

            var operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName);
            m_InProgressOperations.Add(operation);
            return operation;
        }

        void Update()
        {
            var finished = new List<string>();
            foreach (var pair in m_DownloadingWWWs)
            {
                WWW download = pair.Value;
                if (!download.isDone)
                    continue;

                if (download.error != null)
                    m_DownloadingErrors[pair.Key] = "Failed downloading bundle " + pair.Key + " from " + download.url + ": " + download.error;
                else
                    m_LoadedAssetBundles[pair.Key] = new LoadedAssetBundle(download.assetBundle);
                finished.Add(pair.Key);
            }

            foreach (var key in finished)
            {
                m_DownloadingWWWs[key].Dispose();
                m_DownloadingWWWs.Remove(key);
            }

            // An operation leaves the list once its Update asks for no more.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                    m_InProgressOperations.RemoveAt(i);
                else
                    i++;
            }
        }
    }
}
