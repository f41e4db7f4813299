// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): the ad service is not rebuilt. Every call is
// recorded in Advertisement.Calls and logged; after Initialize, every placement fills on a later frame; a shown
// ad is shown on a later frame, then reports Finished (watched to the end, StandInWatchToEnd) or Skipped
// through the ShowOptions' resultCallback, and its placement fills again on a later frame.
using System;
using System.Collections.Generic;
using UnityHost;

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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Stand-in setting: the viewer watches an ad to the end (Finished, else Skipped).</summary>
        public static bool StandInWatchToEnd = true;

        /// <summary>Every call the SDK was sent, in order, as logged (without the "Unity Ads " prefix).</summary>
        public static readonly List<string> Calls = new List<string>();

        private static readonly HashSet<string> busyPlacements = new HashSet<string>();
        private static bool filled;

        public static bool isInitialized { get; private set; }

        /// <summary>Forgets the SDK's state, records and settings, as a new process would.</summary>
        public static void StandInReset()
        {
            StandInWatchToEnd = true;
            Calls.Clear();
            busyPlacements.Clear();
            filled = false;
            isInitialized = false;
        }

        private static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("Unity Ads " + call);
        }

        public static void Initialize(string gameId)
        {
            Record(string.Format("Initialize({0})", gameId));
            isInitialized = true;
            Engine.NextFrame(() => filled = true);
        }

        public static bool IsReady(string placementId)
        {
            bool ready = IsReadyQuietly(placementId);
            Record(string.Format("IsReady({0}) = {1}", placementId, ready));
            return ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Record(string.Format("Show({0})", placementId));
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReadyQuietly(placementId))
            {
                Engine.NextFrame(() =>
                {
                    if (callback != null)
                    {
                        callback(ShowResult.Failed);
                    }
                });
                return;
            }
            busyPlacements.Add(placementId);
            bool watchToEnd = StandInWatchToEnd;
            Engine.NextFrame(() =>
            {
                Debug.Log(string.Format("Unity Ads showing {0}", placementId));
                Engine.NextFrame(() =>
                {
                    if (callback != null)
                    {
                        callback(watchToEnd ? ShowResult.Finished : ShowResult.Skipped);
                    }
                    Engine.NextFrame(() => busyPlacements.Remove(placementId));
                });
            });
        }

        private static bool IsReadyQuietly(string placementId)
        {
            return isInitialized && filled && !busyPlacements.Contains(placementId);
        }
    }
}
