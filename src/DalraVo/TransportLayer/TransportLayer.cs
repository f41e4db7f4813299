using UnityEngine;
using DalraVo.TransportLayer.Production;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The scene's entry to the outside services: ads, analytics, app tracking, the social platform,
    /// cross promotion and notifications. The managers are static and created once, so a scene reload
    /// keeps them and their subscriptions; the configs are this component's fields.
    /// </summary>
    public class TransportLayer : MonoBehaviour
    {
        public static TransportLayer Instance;

        public static IAdManager AdManager = new Production.AdManager();
        public static IAnalyticManager AnalyticManager = new Production.AnalyticManager();
        public static IAppTrackingManager AppTrackingManager = new Production.AppTrackingManager();
        public static ISocialPlatformManager SocialPlatformManager = new Production.SocialPlatformManager();
        public static ICrossPromotionManager CrossPromotionManager = new Production.CrossPromotionManager();
        public static MoPubAdManagerConfig MoPubAdManagerConfig;

        private static NotificationManager notificationManager = new NotificationManager();

        /// <summary>
        /// The services' coroutine runners outlive scene loads, as the services do. While they exist
        /// the services are set up; when they are gone (a new start of the engine) they are set up
        /// again.
        /// </summary>
        private static CoroutineRunner moPubCoroutineRunner;
        private static bool servicesStartedBefore;

        public MoPubAdManagerConfig moPubAdManagerConfig;
        public UnityAdsManagerConfig unityAdsManagerConfig;
        public AppTrackingManagerConfig appTrackingManagerConfig;
        public CrossPromotionManagerConfig crossPromotionManagerConfig;

        private void Awake()
        {
            Instance = this;
            MoPubAdManagerConfig = moPubAdManagerConfig;
        }

        /// <summary>
        /// Runs in Start, after every Awake, so the scene's handlers (GameManager's sign-in handler)
        /// are in place before the services answer.
        /// </summary>
        private void Start()
        {
            if (moPubCoroutineRunner != null)
            {
                return;
            }

            AnalyticManager.Initialize();
            AnalyticManager.EnableAnalytics();

            moPubCoroutineRunner = NewCoroutineRunner();
            AdManager.InitializeMoPub(moPubCoroutineRunner, moPubAdManagerConfig);
            AdManager.InitializeUnityAds(NewCoroutineRunner(), unityAdsManagerConfig);
            if (servicesStartedBefore)
            {
                // Request loops of the previous runner are gone with it; start every unit over.
                AdManager.Restart();
            }
            servicesStartedBefore = true;
            AdManager.SetMopubStatus(true);
            AdManager.SetUnityAdsStatus(true);
            AdManager.RequestInterstitialAd(moPubAdManagerConfig.InterstitialAdUnits[0].id);
            AdManager.RequestRewardedVideo(moPubAdManagerConfig.RewardedAdUnits[0].id);

            AppTrackingManager.Initialize(appTrackingManagerConfig);
            CrossPromotionManager.Initialize(NewCoroutineRunner(), crossPromotionManagerConfig);
            SocialPlatformManager.Authenticate();
        }

        private void OnApplicationPause(bool paused)
        {
            AnalyticManager.OnApplicationPause(paused);
        }

        public void InitializeNotificationManager()
        {
            notificationManager.Initialize();
        }

        private static CoroutineRunner NewCoroutineRunner()
        {
            GameObject runnerObject = new GameObject("CoroutineRunner");
            DontDestroyOnLoad(runnerObject);
            return runnerObject.AddComponent<CoroutineRunner>();
        }
    }
}
