/*
 * Boots the game from a fresh Play and, after a tenth of a second, checks that it has signed in,
 * reached the launch screen, kept the Achievements and MusicPlayer objects and started the menu
 * music, with NoErrors passing.
 */
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void BootSignsInAndGoesOnToTheLaunchScreenKeepingAchievementsAndMusic()
        {
            var play = new Play();
            play.Do("wait 0.1");
            Assert.Equal("Launch Screen", play.Scene);
            Assert.Contains("signed in", play.output.ToString());
            Assert.NotNull(Play.Find<Achievements>());
            Assert.NotNull(Play.Find<MusicPlayer>());
            Assert.Contains("music: menu", play.output.ToString());
            play.NoErrors();
        }
    }
}
