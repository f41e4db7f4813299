// Stand-in for the Unity engine's Time, Input (keys and mouse set by the host through
// UnityHost.Engine), KeyCode and Debug (lines go to UnityHost.Engine.Log and the console).
using System;
using UnityHost;

namespace UnityEngine
{
    public static class Time
    {
        private static float frameDelta;
        private static float unscaledFrameDelta;
        internal static bool inFixedStep;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = Engine.FixedStep;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float delta, int frame)
        {
            unscaledFrameDelta = delta;
            frameDelta = delta * timeScale;
            time += frameDelta;
            unscaledTime += delta;
            frameCount = frame;
        }

        internal static void Reset()
        {
            frameDelta = unscaledFrameDelta = 0f;
            time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            inFixedStep = false;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && Engine.mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Engine.mouseDownThisFrame;
        }

        public static Vector3 mousePosition
        {
            get { return new Vector3(Engine.mousePosition.x, Engine.mousePosition.y, 0f); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.WriteLog(Convert.ToString(message));
        }

        public static void LogWarning(object message)
        {
            Engine.WriteLog("Warning: " + message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Engine.WriteLog("Error: " + message);
        }
    }
}
