// Stands in for Unity Ads (UnityEngine.Advertisements): no ad network here. Initialize marks the
// service ready; Show "shows" an ad for one second of unscaled time (isShowing) and then reports
// ShowResult.Finished to the caller's ShowOptions.resultCallback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        /// <summary>Called once with the outcome of the ad.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static float showingLeft;
        private static Action<ShowResult> pendingCallback;
        private static AdvertisementRunner runner;

        public static bool isInitialized { get; private set; }

        /// <summary>True while an ad is on screen.</summary>
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        /// <summary>An ad is ready for any placement (null is the default one) once initialized.</summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            isShowing = true;
            showingLeft = 1f;
            pendingCallback = showOptions.resultCallback;
            if (runner == null)
            {
                GameObject go = new GameObject("~Advertisement");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<AdvertisementRunner>();
            }
        }

        /// <summary>Counts the ad down by the frame's unscaled time, so a timeScale of 0 doesn't stop it.</summary>
        internal static void Tick(float unscaledDeltaTime)
        {
            if (!isShowing)
                return;
            showingLeft -= unscaledDeltaTime;
            if (showingLeft > 0f)
                return;

            isShowing = false;
            pendingCallback(ShowResult.Finished);
        }
    }

    /// <summary>Hidden per-frame runner for Advertisement.</summary>
    internal class AdvertisementRunner : MonoBehaviour
    {
        private void Update()
        {
            Advertisement.Tick(Time.unscaledDeltaTime);
        }
    }
}
