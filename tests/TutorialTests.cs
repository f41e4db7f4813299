using Xunit;

namespace Game.Tests
{
    public class TutorialTests : GameTest
    {
        [Fact]
        public void TutorialPlayedToItsEndSavesItAndStartsAClassicMatch()
        {
            Start();
            Assert.Equal(Panel.Type.First, Top);
            Do("type nameInputField Ana");
            PlayTutorial();
            Assert.True(Saved.isTutorialFinished);
            Assert.False(Saved.isSkippedTutorial);
            Assert.True(Saved.tutorialTime > 0f);
            Assert.Equal(GameManager.GameType.ONE_LEVEL_MODE, Game.gameType);
            Assert.Equal("Ana", Game.player.snakeName);
            NoExceptions();
        }
    }
}
