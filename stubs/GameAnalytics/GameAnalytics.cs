// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): the analytics service is not rebuilt. Every
// call is recorded (GameAnalytics.Calls, and the design event names in GameAnalytics.Events) and logged.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>Every call the SDK was sent, in order, as logged (without the "GameAnalytics " prefix).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>The names of the design events sent, in order.</summary>
        public static readonly List<string> Events = new List<string>();

        /// <summary>Forgets the records.</summary>
        public static void StandInReset()
        {
            Calls.Clear();
            Events.Clear();
        }

        private static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("GameAnalytics " + call);
        }

        public static void Initialize()
        {
            Record("Initialize()");
        }

        public static void NewDesignEvent(string eventName)
        {
            Events.Add(eventName);
            Record(string.Format("NewDesignEvent({0})", eventName));
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Events.Add(eventName);
            Record(string.Format("NewDesignEvent({0}, {1})", eventName, eventValue));
        }

        public static void SetCustomDimension01(string customDimension)
        {
            Record(string.Format("SetCustomDimension01({0})", customDimension));
        }

        public static void SetCustomDimension02(string customDimension)
        {
            Record(string.Format("SetCustomDimension02({0})", customDimension));
        }

        public static void SetCustomDimension03(string customDimension)
        {
            Record(string.Format("SetCustomDimension03({0})", customDimension));
        }
    }
}
