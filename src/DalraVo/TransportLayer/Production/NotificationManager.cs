using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Asks the device for permission to post notifications, once.
    /// </summary>
    public class NotificationManager
    {
        private const int PermissionRequestCode = 1;

        private bool isInitialized;

        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("requestPermissions", new[] { "android.permission.POST_NOTIFICATIONS" }, PermissionRequestCode);
            }
        }
    }
}
