/*
 * Implements the load operations that AssetBundleManager keeps and updates each frame, and that a
 * coroutine can yield to wait for a bundle asset or a scene. The manager calls Update once per
 * frame and drops an operation when Update returns false. A coroutine that yields an operation
 * calls MoveNext, which only asks IsDone, so the real work happens in Update. The simulation
 * operation is done at once and holds a given object. The full operation polls the manager until
 * the bundle is loaded or has failed, then starts a single request; the level variant swaps that
 * request for a scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundles
{
    // Abstract base class for all the different load operations.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        /// <summary>
        /// Each step yields null, so Unity resumes a coroutine waiting on this operation once per
        /// frame until MoveNext turns false.
        /// </summary>
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Does no work itself: it stays true until Update, called by the manager, has let IsDone
        /// turn true.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        /// <summary>
        /// Does nothing, so an operation can't be restarted.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// True while the operation still needs calls each frame; false lets AssetBundleManager
        /// remove it from its in-progress list.
        /// </summary>
        abstract public bool Update();

        abstract public bool IsDone();

        abstract public float Progress();
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        /// <summary>
        /// The object given at construction, which GetAsset hands back.
        /// </summary>
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // The as cast gives null when the object is null or not a T.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }

        public override float Progress()
        {
            // Reports 0 even though IsDone is already true.
            return 0;
        }
    }

    /// <summary>
    /// Loads an asset once its bundle is loaded. Done at once when a download failed, with no asset.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        /// <summary>
        /// Stays null until Update finds the bundle loaded, and is then set only once.
        /// </summary>
        protected AsyncOperation m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            // Only an AssetBundleRequest carries an asset, so for a scene load (a plain
            // AsyncOperation) the ?. chain gives null even after it is done.
            return m_Request != null && m_Request.isDone ? (m_Request as AssetBundleRequest)?.asset as T : null;
        }

        /// <summary>Starts loading from the bundle once it is there.</summary>
        protected virtual AsyncOperation Load(LoadedAssetBundle bundle)
        {
            return bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
        }

        public override bool Update()
        {
            // Once the request has started there is nothing left to poll, so the manager may drop
            // the operation.
            if (m_Request != null)
                return false;

            // GetLoadedAssetBundle returns null and fills the error when the download failed, and
            // returns null with a null error while the download is still running.
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = Load(bundle);
                return false;
            }

            // The bundle is not loaded yet, or its download failed: either way the operation asks
            // to be updated again next frame.
            return true;
        }

        public override bool IsDone()
        {
            // Logs on every call, so it logs again each time IsDone is asked while the error
            // persists.
            if (m_Request == null && m_DownloadingError != null)
            {
                Debug.LogError(m_DownloadingError);
                return true;
            }

            return m_Request != null && m_Request.isDone;
        }

        public override float Progress()
        {
            // 0 until the request starts, then the request's own progress from 0 to 1.
            return m_Request != null ? m_Request.progress : 0;
        }
    }

    /// <summary>
    /// Loads a level once its bundle is loaded. Done at once when a download failed.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadAssetOperationFull
    {
        /// <summary>
        /// The level name is stored as the asset name, and the type is left null because a scene
        /// load takes none.
        /// </summary>
        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName)
            : base(assetbundleName, levelName, null)
        {
        }

        protected override AsyncOperation Load(LoadedAssetBundle bundle)
        {
            // The scene is loaded by name in SceneManager's default single mode, which replaces
            // open scenes; the bundle argument is not read here.
            return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_AssetName);
        }
    }
}
