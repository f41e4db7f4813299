using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the scene through the start (example/) on a fresh profile and drives it with typed lines.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string ProfileDir = Path.Combine(Path.GetTempPath(), "snake-test-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Output = new StringWriter();

        protected void Start(string remoteSettingsFile = null, int seed = 1)
        {
            Host.Output = Output;
            Host.Start(new HostOptions { ProfileDir = ProfileDir, RemoteSettingsFile = remoteSettingsFile, Seed = seed, Echo = false });
        }

        /// <summary>Starts again on the same profile, as a new launch of the app.</summary>
        protected void Restart(int seed = 2)
        {
            Host.Stop();
            Start(Device.RemoteSettingsFile, seed);
        }

        protected static void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                Host.Execute(line);
            }
        }

        protected static void Wait(float seconds)
        {
            Host.Wait(seconds);
        }

        protected static bool WaitUntil(Func<bool> condition, float maxSeconds)
        {
            return Engine.RunUntil(condition, maxSeconds);
        }

        protected static Panel.Type Top
        {
            get { return UIManager.Instance.GetTopPanelOrPopupType(); }
        }

        protected static GameManager Game
        {
            get { return GameManager.Instance; }
        }

        protected static SaveState Saved
        {
            get { return SaveManager.Instance.state; }
        }

        protected static bool Logged(string text)
        {
            return Engine.Log.Any(l => l.Contains(text));
        }

        /// <summary>Plays the tutorial to its end (touching after each pause), which starts a classic match.</summary>
        protected static void PlayTutorial()
        {
            Do("click playButton");
            for (int i = 0; i < 4 && !Saved.isTutorialFinished; i++)
            {
                WaitUntil(() => Game.gameState == GameManager.GameState.PAUSED || Saved.isTutorialFinished, 10f);
                Wait(0.5f);
                Do("touch 540 900", "release");
            }
            WaitUntil(() => Game.gameType == GameManager.GameType.ONE_LEVEL_MODE, 5f);
        }

        /// <summary>Drags from the touch point toward the nearest uneaten target, as a person steering.</summary>
        protected static void SteerToNearestTarget()
        {
            Vector3 head = Game.player.transform.position;
            Target target = Game.GetCurrentLevel().targetArray.Where(t => !t.isEaten)
                .OrderBy(t => (t.transform.position - head).sqrMagnitude).FirstOrDefault();
            if (target != null)
            {
                Vector3 way = (target.transform.position - head).normalized * 80f;
                Do(string.Format("drag {0:0} {1:0}", 540f + way.x, 900f + way.z));
            }
        }

        /// <summary>Steers at the nearest targets until the round ends.</summary>
        protected static void PlayRound()
        {
            Assert.True(WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 10f));
            Do("touch 540 900");
            while (Game.gameState == GameManager.GameState.GAME)
            {
                SteerToNearestTarget();
                Wait(0.2f);
            }
            Do("release");
        }

        /// <summary>The sign-in report's exception, which every launch logs (the leaderboard IDs share one key).</summary>
        protected static bool IsSignInReport(Exception e)
        {
            return e.StackTrace.Contains("SocialPlatformManager_AuthenticateCallback");
        }

        protected static void NoExceptions()
        {
            Exception[] exceptions = Engine.Exceptions.Where(e => !IsSignInReport(e)).ToArray();
            Assert.True(exceptions.Length == 0, string.Join("\n", exceptions.Select(e => e.ToString())));
        }

        public void Dispose()
        {
            Host.Stop();
            try
            {
                Directory.Delete(ProfileDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
