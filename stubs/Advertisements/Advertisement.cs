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
        /// <summary>How long an ad stays on screen, in unscaled seconds.</summary>
        internal const float ShowSeconds = 1f;

        private static string gameId;
        private static float showingLeft;
        private static Action<ShowResult> pendingCallback;
        private static AdvertisementRunner runner;
        private static bool showing;

        public static bool isInitialized { get; private set; }

        /// <summary>True while an ad is on screen. A show lives with its runner: if the runner was
        /// destroyed (the whole game was torn down), the show is over.</summary>
        public static bool isShowing
        {
            get { return showing && runner != null; }
        }

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            isInitialized = !string.IsNullOrEmpty(gameId);
        }

        /// <summary>An ad is ready for any placement (null is the default one) once initialized.</summary>
        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (showing && runner == null)
            {
                // The runner of an earlier show is gone with everything else: that show ended unreported.
                showing = false;
                pendingCallback = null;
            }
            if (!isInitialized || showing)
            {
                Debug.Log("Advertisement.Show(" + placementId + "): " + (showing ? "an ad is already showing" : "not initialized"));
                if (callback != null)
                    callback(ShowResult.Failed);
                return;
            }

            Debug.Log("Advertisement: showing " + (placementId ?? "the default placement") + " for game " + gameId);
            showing = true;
            showingLeft = ShowSeconds;
            pendingCallback = callback;
            EnsureRunner();
        }

        private static void EnsureRunner()
        {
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
            if (!showing)
                return;
            showingLeft -= unscaledDeltaTime;
            if (showingLeft > 0f)
                return;

            showing = false;
            Action<ShowResult> callback = pendingCallback;
            pendingCallback = null;
            if (callback != null)
                callback(ShowResult.Finished);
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
