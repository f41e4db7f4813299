using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// One event for the app tracker. CallbackList and PartnerList are flat key/value pairs
    /// ([k1, v1, k2, v2]); Revenue is sent only together with a Currency.
    /// </summary>
    public class AppTrackingEvent
    {
        public string EventToken;
        public double? Revenue;
        public string Currency;
        public List<string> CallbackList;
        public List<string> PartnerList;
        public string TransactionId;
        public string CallbackId;
    }
}
