/*
 * Waits for a named asset bundle to become available through AssetBundleManager and tracks loaded
 * bundles. Each Update asks the manager again, storing the bundle and any error it reports. IsDone
 * reads that stored state, so it reflects only the most recent Update. LoadedAssetBundle pairs a
 * bundle with a reference count and raises its unload event after unloading.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class AssetBundleLoadOperation2 : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_DownloadingError;

        private LoadedAssetBundle bundle = null;

        public AssetBundleLoadOperation2(string assetbundleName)
        {
            m_AssetBundleName = assetbundleName;
        }

        /// <summary>
        /// Returns true while the bundle is still missing and false once the manager hands it back;
        /// the error out-parameter is overwritten on every poll.
        /// </summary>
        public override bool Update()
        {
            bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// An error counts as finished so callers stop polling, but the bundle stays null in that
        /// case.
        /// </summary>
        public override bool IsDone()
        {
            // Return if meeting downloading error.
            if (m_DownloadingError != null)
            {
                Debug.LogError(m_DownloadingError);
                return true;
            }

            return bundle != null;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // The creating caller holds the first reference.
            m_ReferencedCount = 1;
        }

        internal event Action unload;

        internal void OnUnload()
        {
            // Unload(false) frees the bundle's data but keeps any objects already loaded from it,
            // so the event's listeners still see those assets.
            m_AssetBundle.Unload(false);
            if (unload != null)
                unload();
        }
    }
}
