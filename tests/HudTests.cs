/*
 * Plays the tutorial into a classic match and checks the HUD: a bobbing target icon, a rotating
 * object, FPS text, rank and name, and crowns on the snake arrows. It also checks that the icon is
 * not shown again after a relaunch. A second test sets the device safe area and checks the anchors
 * of the panels' parent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    public class HudTests : MenuTest
    {
        [Fact]
        public void ClassicMatchShowsFpsLeaderboardCrownedArrowsRotatingObjectsAndIconsOnlyTheFirstTime()
        {
            Start();
            Do("type nameInputField Ana");
            PlayTutorial();
            // Reads the first target icon and a rotating object under level 4's static objects,
            // the level this match plays.
            Transform icon = Game.gameConfig.levels[4].targetIconArray[0].transform;
            Transform mill = Object.FindObjectsOfType<RotateObject>().First(r => r.transform.IsChildOf(Game.gameConfig.levels[4].levelStaticObjectsParent.transform)).transform;
            float iconY = icon.localPosition.y, millZ = mill.eulerAngles.z;
            Wait(0.2f);
            Assert.True(icon.gameObject.activeInHierarchy);
            Assert.NotEqual(iconY, icon.localPosition.y);
            // 24 degrees in 0.2 seconds is 120 degrees per second, compared to one decimal place.
            Assert.Equal(24f, Mathf.DeltaAngle(millZ, mill.eulerAngles.z), 1);
            WaitUntil(() => Game.gameState == GameManager.GameState.GAME, 10f);
            Wait(1f);
            // Both readings are 16.7 ms, that is 60 fps, so the average and the last frame agree.
            Assert.Equal("Avg: 16.7 ms (60 fps)\nFrame: 16.7 ms (60 fps)", Object.FindObjectOfType<FPSCounter>().fpsText.text);
            string screen = Screen();
            Assert.Contains("rankText: 8", screen);
            Assert.Contains("nameText: Ana", screen);
            int shown = 0;
            foreach (SnakeArrowIndicator arrow in Object.FindObjectsOfType<SnakeArrowIndicator>().Where(a => a.GetComponent<Image>().enabled))
            {
                Image crown = arrow.transform.GetChild(1).GetComponent<Image>();
                // Place is the snake's index in listedIds. Places 0 to 2 show a crown, gold,
                // silver and bronze in that order, and any later place shows none.
                int place = Game.listedIds.IndexOf(arrow.mySnake.id);
                Assert.Equal(place < 3, crown.enabled);
                Assert.True(place > 2 || crown.sprite == new[] { arrow.goldCrownSprite, arrow.silverCrownSprite, arrow.bronzeCrownSprite }[place]);
                shown++;
            }
            Assert.True(shown > 0);
            Wait(3f);
            // After three more seconds the icon hides.
            Assert.False(icon.gameObject.activeInHierarchy);
            Do("quit");
            Restart();
            // After quitting and relaunching, the same icon stays hidden.
            Assert.False(Game.gameConfig.levels[4].targetIconArray[0].gameObject.activeInHierarchy);
            NoExceptions();
        }

        [Fact]
        public void PanelsKeepToTheScreensSafeArea()
        {
            // A 1728-pixel-high area starting at y 96 gives anchors of 0.05 and 0.95 on a
            // 1920-pixel height: 96/1920 and 1824/1920.
            Device.SafeArea = new Rect(0f, 96f, 1080f, 1728f);
            try
            {
                Start();
                RectTransform safeArea = (RectTransform)UIManager.Instance.mainPanel.transform.parent;
                Assert.Equal(new Vector2(0f, 0.05f), safeArea.anchorMin);
                Assert.Equal(new Vector2(1f, 0.95f), safeArea.anchorMax);
            }
            finally
            {
                // Cleared in finally so later tests get the default safe area even if an assertion
                // fails.
                Device.SafeArea = null;
            }
        }
    }
}
