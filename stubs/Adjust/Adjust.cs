// Stand-in for the Adjust Unity SDK (com.adjust.sdk): the attribution service is not rebuilt. The started
// config and every tracked event are recorded (Adjust.StartedConfig, Adjust.TrackedEvents) and logged.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        Verbose,
        Suppress
    }

    public class AdjustConfig
    {
        public readonly string appToken;
        public readonly AdjustEnvironment environment;
        public readonly bool allowSuppressLogLevel;
        public AdjustLogLevel logLevel;

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.appToken = appToken;
            this.environment = environment;
            this.allowSuppressLogLevel = allowSuppressLogLevel;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;
        public readonly List<string> callbackList = new List<string>();
        public readonly List<string> partnerList = new List<string>();
        public string transactionId;
        public string callbackId;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void addCallbackParameter(string key, string value)
        {
            callbackList.Add(key);
            callbackList.Add(value);
        }

        public void addPartnerParameter(string key, string value)
        {
            partnerList.Add(key);
            partnerList.Add(value);
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }

        public void setCallbackId(string callbackId)
        {
            this.callbackId = callbackId;
        }
    }

    public class Adjust : MonoBehaviour
    {
        /// <summary>The config the SDK was started with (null until start).</summary>
        public static AdjustConfig StartedConfig;

        /// <summary>Every event tracked, in order.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        /// <summary>Forgets the records.</summary>
        public static void StandInReset()
        {
            StartedConfig = null;
            TrackedEvents.Clear();
        }

        /// <summary>
        /// The SDK's start also begins an attribution session on the device; this stub only records
        /// the config and logs its token and environment.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            StartedConfig = adjustConfig;
            Debug.Log(string.Format("Adjust start({0}, {1})", adjustConfig.appToken, adjustConfig.environment));
        }

        /// <summary>
        /// The SDK sends the event to Adjust; this stub only appends it to TrackedEvents and logs
        /// its token and parameter lists.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
            Debug.Log(string.Format("Adjust trackEvent({0}, callback [{1}], partner [{2}])", adjustEvent.eventToken, string.Join(", ", adjustEvent.callbackList), string.Join(", ", adjustEvent.partnerList)));
        }
    }
}
