/*
 * Drives the game from typed text commands. Start resets the engine and the SDKs' recorded state,
 * points the device at the given profile and remote settings file, and seeds randomness when a
 * seed is given. It then starts the cross-promotion server, registers LoadScene as the engine's
 * scene loader, builds the scene and runs one frame. Execute maps each typed line to a pointer,
 * key, click, text or file-dialog action and then advances a 1/60 s frame. Screen and Print report
 * what a person would see through Output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

namespace Example
{
    /// <summary>What a run of the start is given: the profile folder (PlayerPrefs), the remote settings file,
    /// a random seed and the cross-promotion server's campaign folder.</summary>
    public class HostOptions
    {
        /// <summary>
        /// Defaults to one fixed folder under local application data, so runs share saved
        /// PlayerPrefs unless another folder is given.
        /// </summary>
        public string ProfileDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "snake-arena-stand-in");
        public string RemoteSettingsFile;
        /// <summary>
        /// When set, Start passes it to Random.InitState; null leaves the random state alone.
        /// </summary>
        public int? Seed;
        public string CampaignDir = Path.Combine(AppContext.BaseDirectory, "crosspromo");
        /// <summary>
        /// Copied to Engine.EchoLog in Start.
        /// </summary>
        public bool Echo = true;
    }

    /// <summary>The engine's part: registers the scene loader, builds the scene, runs frames at 60 per second
    /// and carries out a person's typed commands.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>
        /// Destination of every Print; setting it to null silences output.
        /// </summary>
        public static TextWriter Output = Console.Out;

        public static void Start(HostOptions options)
        {
            // The resets run before anything is configured, so Device.Restart and the scene build
            // start from reset engine and SDK state.
            Engine.Reset();
            MoPubAndroid.StandInReset();
            UnityEngine.Advertisements.Advertisement.StandInReset();
            AppodealAds.Unity.Api.Appodeal.StandInReset();
            GameAnalyticsSDK.GameAnalytics.StandInReset();
            Firebase.Analytics.FirebaseAnalytics.StandInReset();
            Facebook.Unity.FB.StandInReset();
            com.adjust.sdk.Adjust.StandInReset();
            Engine.EchoLog = options.Echo;
            Device.PersistentDataPath = options.ProfileDir;
            Device.RemoteSettingsFile = options.RemoteSettingsFile;
            Device.Restart();
            if (options.Seed.HasValue)
            {
                UnityEngine.Random.InitState(options.Seed.Value);
            }
            // Must run before LoadScene, because GameScene.Services reads the server's port when
            // it builds the transport config.
            GameScene.StartCrossPromotionServer(options.CampaignDir);
            // LoadScene is both registered as the engine's loader and called once right here.
            Engine.SceneLoader = LoadScene;
            LoadScene();
            Engine.RunFrame(FrameTime);
        }

        public static void Stop()
        {
            GameScene.StopCrossPromotionServer();
        }

        private static void LoadScene()
        {
            GameScene.Build();
            // The listener attaches to the UIManager just built, so each load of the scene
            // subscribes again on its new instance.
            UIManager.Instance.OpenedPanel += type => Print("[panel] " + type);
        }

        private static void Print(string line)
        {
            if (Output != null)
            {
                Output.WriteLine(line);
            }
        }

        /// <summary>Carries out one typed line; returns false for quit.</summary>
        public static bool Execute(string line)
        {
            // Splits into at most three parts: the command, the first argument and the rest of the
            // line kept whole. "type nameField hello world" therefore passes "hello world" as the
            // text.
            string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // Empty lines and lines starting with # return at once, without running a frame.
            if (parts.Length == 0 || parts[0].StartsWith("#"))
            {
                return true;
            }
            switch (parts[0])
            {
                case "click":
                    Click(Arg(parts, 1));
                    break;
                case "type":
                    Type(Arg(parts, 1), parts.Length > 2 ? parts[2] : string.Empty);
                    break;
                case "touch":
                    Engine.PointerDown(Point(parts));
                    break;
                case "drag":
                    Engine.PointerDrag(Point(parts));
                    break;
                case "release":
                    Engine.PointerUp();
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(Arg(parts, 1), true, out key))
                    {
                        Engine.PressKey(key);
                    }
                    else
                    {
                        Print("unknown key " + Arg(parts, 1));
                    }
                    break;
                case "wait":
                    // A non-numeric argument makes float.Parse throw. wait returns right after its
                    // own frames, so it skips the extra frame at the bottom.
                    Wait(float.Parse(Arg(parts, 1), CultureInfo.InvariantCulture));
                    return !Engine.QuitRequested;
                case "pause":
                    Engine.ApplicationPause(true);
                    break;
                case "resume":
                    Engine.ApplicationPause(false);
                    break;
                case "pick":
                    // Substring(4) drops the word pick from the trimmed line, so a path containing
                    // spaces stays whole.
                    Pick(line.Trim().Substring(4).Trim());
                    break;
                case "cancel":
                    SimpleFileBrowser.FileBrowser.Cancel();
                    break;
                case "screen":
                    Print(Screen());
                    break;
                case "quit":
                    // quit returns false at once, without a further frame.
                    Application.Quit();
                    return false;
                default:
                    Print("unknown command: " + parts[0]);
                    break;
            }
            // Every other command, unknown ones included, is followed by exactly one frame.
            Engine.RunFrame(FrameTime);
            return !Engine.QuitRequested;
        }

        public static void Wait(float seconds)
        {
            // Rounds the time to whole frames with a floor of one. 0.5 s gives 30 frames, while 0
            // or 0.005 s still runs 1 frame. The loop stops early once a quit is requested.
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++)
            {
                Engine.RunFrame(FrameTime);
            }
        }

        private static string Arg(string[] parts, int index)
        {
            return parts.Length > index ? parts[index] : string.Empty;
        }

        private static Vector2 Point(string[] parts)
        {
            // Joins the second and third parts and splits them again, so "touch 100 200" gives
            // (100, 200). Fewer than two numbers, or a non-numeric one, throws.
            string[] xy = (Arg(parts, 1) + " " + Arg(parts, 2)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
        }

        /// <summary>The active object of that name with the given component, the last one shown first.</summary>
        public static T FindActive<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name && c.gameObject.activeInHierarchy);
        }

        /// <summary>What a person could tap: on the top panel or popup, or outside every panel (HUD, config debug panel).</summary>
        private static bool Reachable(Component c)
        {
            // A component with no Panel above it counts as reachable. One inside a panel is
            // reachable only when that panel's type is the current top panel or popup.
            Panel panel = c.GetComponentInParent<Panel>();
            return panel == null || panel.panelType == UIManager.Instance.GetTopPanelOrPopupType();
        }

        private static void Click(string name)
        {
            // Buttons are searched before toggles, so a button and a toggle with the same name
            // resolve to the button.
            Button button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == name && b.interactable && b.isActiveAndEnabled && Reachable(b));
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            Toggle toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().LastOrDefault(b => b.name == name && b.interactable && b.isActiveAndEnabled && Reachable(b));
            if (toggle != null)
            {
                // Flipping isOn stands for a tap. Unity's Toggle raises onValueChanged when the
                // value changes.
                toggle.isOn = !toggle.isOn;
                return;
            }
            Print("no active button " + name);
        }

        private static void Type(string name, string text)
        {
            TMP_InputField tmpField = FindActive<TMP_InputField>(name);
            if (tmpField != null)
            {
                // Sets the text and then raises onEndEdit with it, as happens when a person
                // finishes editing. Only TextMeshPro input fields are searched.
                tmpField.text = text;
                tmpField.onEndEdit.Invoke(text);
                return;
            }
            Print("no active input field " + name);
        }

        private static void Pick(string path)
        {
            // Answers only while a file dialog is open; otherwise it prints a note and the path is
            // dropped.
            if (SimpleFileBrowser.FileBrowser.IsOpen)
            {
                SimpleFileBrowser.FileBrowser.AnswerWithPath(path);
            }
            else
            {
                Print("no open file dialog");
            }
        }

        /// <summary>Not shrunk to nothing between the object and the panel.</summary>
        private static bool Shown(Transform t, Transform panel)
        {
            // Walks from the object up to, but not including, the panel. A zero x or y scale on
            // any object along the way hides it. If panel is not an ancestor, the walk continues
            // to the root.
            for (; t != null && t != panel; t = t.parent)
            {
                if (t.localScale.x == 0f || t.localScale.y == 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The top panel and its visible texts.</summary>
        public static string Screen()
        {
            StringBuilder result = new StringBuilder();
            Panel.Type top = UIManager.Instance.GetTopPanelOrPopupType();
            // Output reads like "[screen] Main | titleText: Play | [playButton]", with line breaks
            // in texts turned into spaces.
            result.Append("[screen] ").Append(top);
            // If no panel of the top type exists, only the type is reported.
            Panel panel = UnityEngine.Object.FindObjectsOfType<Panel>().LastOrDefault(p => p.panelType == top);
            if (panel != null)
            {
                // GetComponentsInChildren skips inactive objects by default, so only active texts
                // and buttons are considered.
                foreach (TMP_Text text in panel.GetComponentsInChildren<TMP_Text>())
                {
                    if (text.enabled && text.text.Length > 0 && text.color.a > 0f && Shown(text.transform, panel.transform))
                    {
                        result.Append(" | ").Append(text.name).Append(": ").Append(text.text.Replace("\n", " "));
                    }
                }
                foreach (Button button in panel.GetComponentsInChildren<Button>())
                {
                    // A button is listed by name in brackets when it is enabled and interactable;
                    // its scale is not checked.
                    if (button.enabled && button.interactable)
                    {
                        result.Append(" | [").Append(button.name).Append(']');
                    }
                }
            }
            return result.ToString();
        }
    }
}
