/*
 * Drives menu clicks and a tutorial followed by a classic match through typed host commands, then
 * compares what the Firebase, GameAnalytics, Facebook and Adjust collections recorded. The menu
 * test splits button events into generic and detailed names and checks which platforms get each.
 * The match test checks the Adjust tokens in order and the rank reports that follow the round
 * timeout.
 */
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Firebase.Analytics;
using GameAnalyticsSDK;
using Xunit;

namespace Game.Tests
{
    public class AnalyticsTests : MenuTest
    {
        [Fact]
        public void MenuButtonEventsReachOnlyThePlatformsTheyName()
        {
            Menu();
            // The clicks are play, exit from mode select, skins, then exit from the skins panel,
            // which the expected names below identify.
            Do("click playButton", "click exitButton", "click skinsButton", "click exitButton");
            // Firebase gets the first three detailed names but not the skins-panel exit, which
            // only GameAnalytics gets.
            Assert.Equal(new[] { "UI_Button_MainMenu_Play", "UI_Button_SelectMode_Exit", "UI_Button_MainMenu_Skins" }, FirebaseAnalytics.Events.Where(e => e.StartsWith("UI_Button_")));
            Assert.Equal(new[] { "UI_Button_SkinsPanel_Exit" }, GameAnalytics.Events.Where(e => e.StartsWith("UI_Button")));
            // Each of the four clicks also sends one generic "UI_Button" event to both Firebase
            // and Facebook, and Facebook gets no detailed names.
            Assert.Equal(4, FirebaseAnalytics.Events.Count(e => e == "UI_Button"));
            Assert.Equal(4, FB.Events.Count(e => e == "UI_Button"));
            Assert.DoesNotContain(FB.Events, e => e.StartsWith("UI_Button_"));
        }

        [Fact]
        public void TutorialAndClassicMatchReachTheTrackerAndTheAnalytics()
        {
            // A 5-second round keeps the classic match short enough for the TimeOut panel to
            // appear inside the 30-second wait.
            Start(Remote(new GameConfig { oneLevelModeRoundTime = 5f }));
            PlayTutorial();
            // Tutorial completion comes first and the level event second; index 1 is the level
            // event, which carries level 1 in both parameter lists.
            Assert.Equal(new[] { "tut000", "lvl000" }, Adjust.TrackedEvents.Select(e => e.eventToken));
            Assert.Equal(new[] { "level", "1" }, Adjust.TrackedEvents[1].callbackList);
            Assert.Equal(new[] { "level", "1" }, Adjust.TrackedEvents[1].partnerList);
            Assert.Contains("GD_Player_Tutorial_Completed", GameAnalytics.Events);
            Assert.True(Logged("Firebase LogEvent(GD_Player, action=Tutorial, detail=Completed)"));
            WaitUntil(() => Top == Panel.Type.TimeOut, 30f);
            Wait(3f);
            // The placement is read after the timeout, and the same number must appear in the
            // GameAnalytics, Firebase and Facebook rank reports.
            int rank = Game.playerPlacement;
            Assert.Contains("NewDesignEvent(GD_Player_Classic_Rank, " + rank + ")", GameAnalytics.Calls);
            Assert.True(Logged("Firebase LogEvent(GD_Player, action=Classic, detail=Rank, value=" + rank + ")"));
            Assert.True(Logged("Facebook LogAppEvent(GD_Player, " + rank + ", {action=Classic, detail=Rank})"));
        }
    }
}
