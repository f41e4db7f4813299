using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface ICrossPromotionManager
    {
        event Action<Texture2D> OnCrossPromotionLoaded;

        bool IsAdLoaded();
        bool IsAdShowed();
        Texture2D GetAdTexture();
        void ShowStorePage(int sessionId);
        void Initialize(MonoBehaviour container, CrossPromotionManagerConfig config);
    }

    [Serializable]
    public class CrossPromotionManagerConfig
    {
        /// <summary>
        /// Address the cross promotion actions (fill, click) are posted to.
        /// </summary>
        public string serverUrl;

        /// <summary>
        /// The app's build number, sent in every action's meta; the engine does not report it at run time.
        /// </summary>
        public int appBuild;
    }
}
