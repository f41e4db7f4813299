using System.Text;
using UnityEngine;
using com.adjust.sdk;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Sends tracked events and revenue to Adjust for install attribution.
    /// </summary>
    public class AppTrackingManager : IAppTrackingManager
    {
        private bool isInitilized;

        /// <summary>
        /// Only the first call has any effect. Later calls keep the first app token and
        /// environment.
        /// </summary>
        public void Initialize(AppTrackingManagerConfig appTrackingManagerConfig)
        {
            if (!isInitilized)
            {
                GameObject adjustGameObject = new GameObject();
                adjustGameObject.name = "Adjust";
                adjustGameObject.AddComponent<com.adjust.sdk.Adjust>();


                AdjustLogLevel logLevel = AdjustLogLevel.Suppress;

                // The third argument is true because the level is Suppress. The Adjust SDK expects
                // that flag whenever Suppress is used.
                AdjustConfig adjustConfig = new AdjustConfig(appTrackingManagerConfig.appToken, AdjustEnvironment.Production, logLevel == AdjustLogLevel.Suppress);
                adjustConfig.setLogLevel(logLevel);
                Adjust.start(adjustConfig);
                isInitilized = true;

                Log("AppTrackingManager initialized");
            }
            else
            {
                Debug.Log("AppTrackingManager already initialized");
            }
        }

        /// <summary>
        /// Builds one Adjust event from trackingEvent. The log text is assembled alongside it but
        /// passed to Log, which discards it.
        /// </summary>
        public void TrackEvent(AppTrackingEvent trackingEvent)
        {
            StringBuilder stringBuilder = new StringBuilder();

            AdjustEvent adjustEvent = new AdjustEvent(trackingEvent.EventToken);

            stringBuilder.AppendFormat("Token : {0}", trackingEvent.EventToken);

            // Revenue is attached only when both a non-empty currency and a revenue value are
            // present. Either one alone is ignored.
            if (!string.IsNullOrEmpty(trackingEvent.Currency))
            {
                if (trackingEvent.Revenue != null)
                {
                    adjustEvent.setRevenue(trackingEvent.Revenue.Value, trackingEvent.Currency);

                    stringBuilder.AppendFormat("\nRevenue : {0}\nCurrency : {1}", trackingEvent.Revenue.Value, trackingEvent.Currency);
                }
            }

            if (trackingEvent.CallbackList != null)
            {
                stringBuilder.Append("\nCallbackList : ");

                // The lists are flat key/value pairs, for example [k1, v1, k2, v2]. An odd count
                // throws on the final index before the event is tracked.
                for (int i = 0; i < trackingEvent.CallbackList.Count; i += 2)
                {
                    adjustEvent.addCallbackParameter(trackingEvent.CallbackList[i], trackingEvent.CallbackList[i + 1]);

                    stringBuilder.AppendFormat("{0},", trackingEvent.CallbackList[i]);
                    stringBuilder.AppendFormat("{0},", trackingEvent.CallbackList[i + 1]);
                }
            }

            if (trackingEvent.PartnerList != null)
            {
                stringBuilder.Append("\nPartnerList : ");

                for (int i = 0; i < trackingEvent.PartnerList.Count; i += 2)
                {
                    adjustEvent.addPartnerParameter(trackingEvent.PartnerList[i], trackingEvent.PartnerList[i + 1]);

                    stringBuilder.AppendFormat("{0},", trackingEvent.PartnerList[i]);
                    stringBuilder.AppendFormat("{0},", trackingEvent.PartnerList[i + 1]);
                }
            }

            // An empty transaction or callback id is treated the same as none.
            if (!string.IsNullOrEmpty(trackingEvent.TransactionId))
            {
                adjustEvent.setTransactionId(trackingEvent.TransactionId);
                stringBuilder.AppendFormat("TransactionId : {0} - ", trackingEvent.TransactionId);
            }

            if (!string.IsNullOrEmpty(trackingEvent.CallbackId))
            {
                adjustEvent.setCallbackId(trackingEvent.CallbackId);
                stringBuilder.AppendFormat("CallbackId : {0} - ", trackingEvent.CallbackId);
            }

            Adjust.trackEvent(adjustEvent);

            Log(stringBuilder.ToString());
        }

        private void Log(string log)
        {
        }
    }
}
