// Stands in for the AssetBundleManager of Unity's AssetBundle demo (namespace AssetBundles): the
// base AssetBundleLoadOperation (an IEnumerator, updated while a coroutine waits on it, that runs
// until IsDone) and a small manager that knows the bundles opened through it and the errors of
// those that failed.
// Compiled into the game's assembly, because it hands out the game's LoadedAssetBundle.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        // Whether the last Update asked for more.
        private bool updating = true;

        /// <summary>A coroutine yielding the operation waits while it is not done. The demo's
        /// manager (a MonoBehaviour) updates its operations once a frame until Update returns
        /// false; here the waiting coroutine's step once a frame does it.</summary>
        public bool MoveNext()
        {
            if (updating)
                updating = Update();
            return !IsDone();
        }

        public void Reset()
        {
        }

        /// <summary>Returns true while the operation still needs updating.</summary>
        public abstract bool Update();

        public abstract bool IsDone();
    }

    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, string> loadingErrors = new Dictionary<string, string>();

        /// <summary>
        /// The loaded bundle of that name, or null: then error tells why if loading it failed, and
        /// is null if it is just not loaded (yet).
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (loadingErrors.TryGetValue(assetBundleName, out error))
                return null;

            LoadedAssetBundle bundle;
            loadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        /// <summary>
        /// Opens the bundle file at path under the name. On failure the error is recorded for
        /// GetLoadedAssetBundle and null returned.
        /// </summary>
        public static LoadedAssetBundle LoadAssetBundle(string assetBundleName, string path)
        {
            AssetBundle assetBundle = AssetBundle.LoadFromFile(path);
            if (assetBundle == null)
            {
                loadingErrors[assetBundleName] = string.Format("Failed to load AssetBundle {0} from {1}", assetBundleName, path);
                return null;
            }
            LoadedAssetBundle bundle = new LoadedAssetBundle(assetBundle);
            loadedAssetBundles.Add(assetBundleName, bundle);
            return bundle;
        }

        /// <summary>Unloads the bundle (keeping the assets loaded from it) or forgets its error.</summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            loadingErrors.Remove(assetBundleName);
            LoadedAssetBundle bundle;
            if (loadedAssetBundles.Remove(assetBundleName, out bundle))
                bundle.OnUnload();
        }
    }
}
