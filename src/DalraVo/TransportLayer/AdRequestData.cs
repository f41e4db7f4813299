using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The request state of one ad unit and the request loop running for it, if any.
    /// </summary>
    public class AdRequestData
    {
        public AdRequestStatus requestStatus;
        public Coroutine requestRoutine;

        public AdRequestData(AdRequestStatus requestStatus)
        {
            this.requestStatus = requestStatus;
        }
    }
}
