#if FEATURE_CROSSPROMOTION
using DalraVo.TransportLayer;
#endif
using UnityEngine;
using UnityEngine.Networking;

public class FacebookNativeAd : AbstractNativeAd
{

}
