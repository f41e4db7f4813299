using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Asks the device for permission to post notifications; GameManager asks once per install.
    /// </summary>
    public class NotificationManager
    {
        private const int PermissionRequestCode = 1;

        public void Initialize()
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("requestPermissions", new[] { "android.permission.POST_NOTIFICATIONS" }, PermissionRequestCode);
            }
        }
    }
}
