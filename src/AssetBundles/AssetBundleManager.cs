using System;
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
}
