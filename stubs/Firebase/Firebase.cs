// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics): the analytics service is not rebuilt.
// Every call is recorded (FirebaseAnalytics.Calls, and the logged event names in FirebaseAnalytics.Events)
// and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp Create()
        {
            Analytics.FirebaseAnalytics.Record("FirebaseApp.Create()");
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Every call the SDK was sent, in order, as logged (without the "Firebase " prefix).</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>The names of the events logged, in order.</summary>
        public static readonly List<string> Events = new List<string>();

        /// <summary>Forgets the records.</summary>
        public static void StandInReset()
        {
            Calls.Clear();
            Events.Clear();
        }

        internal static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("Firebase " + call);
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Record(string.Format("SetAnalyticsCollectionEnabled({0})", enabled));
        }

        public static void LogEvent(string name)
        {
            Events.Add(name);
            Record(string.Format("LogEvent({0})", name));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Events.Add(name);
            Record(string.Format("LogEvent({0}, {1})", name, string.Join(", ", parameters.Select(p => p.ToString()))));
        }

        public static void SetUserProperty(string name, string property)
        {
            Record(string.Format("SetUserProperty({0}, {1})", name, property));
        }
    }
}
