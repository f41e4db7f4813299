/*
 * Hands the given store URL to Unity's Application.OpenURL to open.
 */
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class NativeStore : INativeStore
    {
        public void OpenStore(string url)
        {
            Application.OpenURL(url);
        }
    }
}
