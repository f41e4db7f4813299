// Stand-in for the Facebook Unity SDK (Facebook.Unity): the analytics service is not rebuilt. Every call is
// recorded (FB.Calls, and the app event names in FB.Events) and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Every call the SDK was sent, in order, as logged (without the "Facebook " prefix).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>The names of the app events logged, in order.</summary>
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
            Debug.Log("Facebook " + call);
        }

        public static void Init()
        {
            Record("Init()");
        }

        public static void ActivateApp()
        {
            Record("ActivateApp()");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Events.Add(logEvent);
            string shownParameters = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Record(string.Format("LogAppEvent({0}, {1}, {{{2}}})", logEvent, valueToSum.HasValue ? valueToSum.Value.ToString() : "null", shownParameters));
        }
    }
}
