/*
 * Plays the tutorial through scripted input and checks its flow: checkpoint pauses, resuming by
 * tap or drag, finishing or skipping, and the switch to a one-level match. Each test starts the
 * game, presses play, advances time with Wait or WaitUntil, and asserts on the game, the tutorial
 * lines and the saved flags. Do takes input strings such as "touch x y", "drag x y" and "release"
 * in the order a finger would make them.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : GameTest
    {
        private static TutorialLines Lines
        {
            get { return Game.tutorialLines; }
        }

        private static bool Paused
        {
            get { return Game.gameState == GameManager.GameState.PAUSED; }
        }

        /// <summary>
        /// Compares only x and z to two decimals, so the marker may sit at any height above the
        /// target.
        /// </summary>
        private static void AssertOver(Transform marker, Target target)
        {
            Assert.Equal(target.transform.position.x, marker.position.x, 2);
            Assert.Equal(target.transform.position.z, marker.position.z, 2);
        }

        [Fact]
        public void TutorialPlayedToItsEndSavesItAndStartsAClassicMatch()
        {
            Start();
            Assert.Equal(Panel.Type.First, Top);
            Do("type nameInputField Ana");
            Assert.Equal("Ana", PlayerPrefs.GetString("PlayerName"));
            Do("click playButton");
            Assert.Equal(Panel.Type.Tutorial, Top);
            Assert.True(Logged("MoPub CreateBanner(banner-unit, BottomCenter)"));
            // Read right after play; after half a second the snake must be more than one unit
            // further in z, so it runs before the first checkpoint.
            float startZ = Game.player.transform.position.z;
            Wait(0.5f);
            Assert.True(Game.player.transform.position.z > startZ + 1f);

            // Bounded by the target count so a tutorial that never ends cannot loop forever; each
            // pass waits for a pause or the end, then taps to resume.
            for (int i = 0; i < Lines.targetArray.Length && !Saved.isTutorialFinished; i++)
            {
                Assert.True(WaitUntil(() => Paused || Saved.isTutorialFinished, 10f));
                Do("touch 540 900", "release");
            }
            Assert.True(WaitUntil(() => Saved.isTutorialFinished, 10f));
            Assert.True(UIManager.Instance.tutorialPanel.tutorialFinishText.gameObject.activeSelf);
            Assert.False(Saved.isSkippedTutorial);
            Assert.True(Saved.tutorialTime > 0f);
            Assert.True(Logged("GD_Player_Tutorial_Completed"));
            Assert.Equal(Panel.Type.Tutorial, Top);

            // The tutorial panel must give way to the game panel within 1.1 s of finishing.
            Wait(1.1f);
            Assert.Equal(Panel.Type.Game, Top);
            Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
            Assert.Equal("Ana", Game.player.snakeName);
            // Finishing before 20 s kills the skip button's delayed call: it never shows over the match.
            Wait(20f);
            Assert.False(Lines.skipButton.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void AFirstPlayWithoutANameSavesTheDefaultName()
        {
            Start();
            PlayTutorial();
            // The name field was never typed into, so the default name is saved.
            Assert.Equal("boas.io", PlayerPrefs.GetString("PlayerName"));
        }

        [Fact]
        public void CheckpointPausesTheSnakeAndPointsTheCameraAtTheTargetUntilATouch()
        {
            Start();
            Do("click playButton");
            AssertOver(Lines.targetIndicator, Lines.targetArray[0]);
            Assert.True(WaitUntil(() => Paused, 5f));
            Assert.True(Lines.ghost.activeSelf);
            Vector3 before = Game.player.transform.position;
            Wait(2f);
            Assert.True(Paused);
            // Comparing the whole position shows the snake does not move at all while paused.
            Assert.Equal(before, Game.player.transform.position);
            // The target counts as centred when its viewport point is within 0.05 of the middle
            // (0.5, 0.5) on both axes.
            Vector3 view = Game.gameCamera.WorldToViewportPoint(Lines.currentTarget.transform.position);
            Assert.InRange(view.x, 0.45f, 0.55f);
            Assert.InRange(view.y, 0.45f, 0.55f);

            Do("touch 540 900", "release");
            // A tap and release ends the pause at once.
            Assert.Equal(GameManager.GameState.TUTORIAL, Game.gameState);
            Wait(1.5f);
            Assert.True(Game.player.transform.position.z > before.z + 1f);
            NoExceptions();
        }

        [Fact]
        public void EatingATargetMovesIndicatorAndGhostToTheNextAndOnlyADragOfOver150Resumes()
        {
            Start();
            Do("click playButton");
            Assert.True(WaitUntil(() => Paused, 5f));
            // The finger stays down through the next pause: the drag is measured from where it was held.
            Do("touch 540 900");
            Assert.True(WaitUntil(() => Paused, 5f));
            // With no release, this second pause comes from reaching the next checkpoint after the
            // first target was eaten.
            Assert.True(Lines.targetArray[0].isEaten);
            Assert.Same(Lines.targetArray[1], Lines.currentTarget);
            Wait(2f);
            AssertOver(Lines.targetIndicator, Lines.targetArray[1]);
            Assert.InRange(Vector3.Distance(Lines.ghostAnimator.transform.position, Lines.targetArray[1].transform.position), 0f, 3f);

            // From the hold at (540, 900) this drag is about 117 px (60 across, 100 down), under
            // the threshold, so play stays paused; the next is 200 px and resumes.
            Do("drag 600 1000");
            Assert.True(Paused);
            Do("drag 540 1100");
            Assert.Equal(GameManager.GameState.TUTORIAL, Game.gameState);
            NoExceptions();
        }

        [Fact]
        public void SkipButtonShowsAfter20SecondsAndSkipSavesTheTutorialAsSkippedWithoutTime()
        {
            Start();
            Do("click playButton");
            // 19.5 s, then 0.6 s more, puts the checks just either side of 20 s.
            Wait(19.5f);
            Assert.False(Lines.skipButton.activeSelf);
            Wait(0.6f);
            Assert.True(Lines.skipButton.activeSelf);

            Do("click skipTutorialButton");
            Assert.True(Saved.isTutorialFinished);
            Assert.True(Saved.isSkippedTutorial);
            // A skip stores no play time, unlike a finished run whose time is above zero.
            Assert.Equal(0f, Saved.tutorialTime);
            Assert.True(Logged("GD_Player_Tutorial_Skipped"));
            Assert.False(Lines.skipButton.activeSelf);
            Wait(1.1f);
            Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
            NoExceptions();
        }
    }
}
