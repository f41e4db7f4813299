// Stand-in for the Unity engine's services: PlayerPrefs (a file in persistentDataPath), Application,
// Screen, Resources (text assets beside the game assembly), RemoteSettings (a key/value JSON file the
// host names), Handheld, QualitySettings, SystemInfo, AsyncOperation and SceneManager. What the
// host sets (folders, screen, reachability) lives in UnityHost.Device.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityHost;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Data
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        internal static void Forget()
        {
            store = null;
        }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return Data.floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath { get { return Device.PersistentDataPath; } }
        public static string identifier { get { return Device.Identifier; } }
        public static string version { get { return Device.Version; } }
        public static string unityVersion { get { return "stand-in"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return Device.Reachability; } }

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.RequestQuit();
        }
    }

    public static class Screen
    {
        public static int width { get { return Device.ScreenWidth; } }
        public static int height { get { return Device.ScreenHeight; } }
        public static Rect safeArea { get { return Device.SafeArea ?? new Rect(0f, 0f, Device.ScreenWidth, Device.ScreenHeight); } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Device.DeviceId; } }
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Android OS stand-in"; } }
    }

    /// <summary>No device here: each vibration is logged.</summary>
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }
    }

    public static class Resources
    {
        /// <summary>Text assets are Resources/&lt;path&gt;.txt beside the game assembly; other kinds are not shipped.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != Device.RemoteSettingsFile)
                {
                    Fetch();
                }
                return values;
            }
        }

        private static void Fetch()
        {
            loadedFrom = Device.RemoteSettingsFile;
            values = !string.IsNullOrEmpty(loadedFrom) && File.Exists(loadedFrom)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(loadedFrom)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        internal static void Forget()
        {
            values = null;
            Updated = null;
            // The fetch a new run makes at its session start raises Updated on the first frame.
            Engine.NextFrame(ForceUpdate);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        /// <summary>Reads the file again and raises Updated, as a fetch from the server would.</summary>
        public static void ForceUpdate()
        {
            Fetch();
            if (Updated != null)
            {
                Updated();
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of this frame every object is destroyed and the host's scene loader builds the scene again.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestSceneLoad();
        }
    }
}

namespace UnityHost
{
    using UnityEngine;

    /// <summary>What the host sets about the machine the game runs on.</summary>
    public static class Device
    {
        private static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stand-in");

        public static string PersistentDataPath
        {
            get { return persistentDataPath; }
            set
            {
                persistentDataPath = value;
                PlayerPrefs.Forget();
            }
        }

        public static string RemoteSettingsFile;
        public static string Identifier = "com.standin.snakearena";
        public static string Version = "1.0";
        public static string DeviceId = "stand-in-device-0001";
        public static int ScreenWidth = 1080;
        public static int ScreenHeight = 1920;
        public static Rect? SafeArea;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Forgets the loaded PlayerPrefs and remote settings (and RemoteSettings.Updated's subscribers), as a new process would.</summary>
        public static void Restart()
        {
            PlayerPrefs.Forget();
            RemoteSettings.Forget();
        }
    }
}
