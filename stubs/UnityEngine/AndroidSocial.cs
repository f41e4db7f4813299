// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject,
// AndroidJavaProxy: no device or Java here, every call is logged with its arguments) and for
// UnityEngine.Social (the local user signs in; each reported score is logged).
using System;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log(string.Format("AndroidJavaObject new {0}({1})", className, Join(args)));
        }

        internal static string Join(object[] args)
        {
            return args == null ? string.Empty : string.Join(", ", args.Select(a => a == null ? "null" : a is AndroidJavaObject ? ((AndroidJavaObject)a).className : a is string[] ? "[" + string.Join(", ", (string[])a) + "]" : a.ToString()));
        }

        private T Answer<T>(string what)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)new AndroidJavaObject(what);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log(string.Format("AndroidJava {0}.{1}({2})", className, methodName, Join(args)));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(className + "." + methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log(string.Format("AndroidJava {0}.{1}", className, fieldName));
            return Answer<T>(className + "." + fieldName);
        }

        public void SetStatic<T>(string fieldName, T value)
        {
            Debug.Log(string.Format("AndroidJava {0}.{1} = {2}", className, fieldName, value));
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }

    public static class Social
    {
        private static readonly SocialPlatforms.Impl.LocalUser user = new SocialPlatforms.Impl.LocalUser();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log(string.Format("Social.ReportScore {0} to '{1}'", score, board));
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social.ShowLeaderboardUI");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get { return "Player"; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social.localUser signed in");
            if (callback != null)
            {
                UnityHost.Engine.Guard(() => callback(true));
            }
        }
    }
}
