/*
 * Checks the first run: the language picker, the saved prefs it writes, and the splash that
 * follows and then gives way after five seconds.
 */
using UnityEngine;
using Xunit;

namespace Triangle.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunChoosesTheLanguageThenTheSplashRedirects()
        {
            Game.Start();
            Assert.Contains("Languages/English  [button]", Game.Do("show"));

            // The tap itself prints nothing, and it stores the first-play flag as 0 and English as
            // language 0.
            Assert.Equal("", Game.Do("tap Languages/English"));
            Assert.Equal(0, PlayerPrefs.GetInt("IsFirstPlay", -1));
            Assert.Equal(0, PlayerPrefs.GetInt("Settings.Language", -1));
            Assert.DoesNotContain("Languages/English", Game.Do("show"));
            Assert.Contains("Splash/Background  [image]", Game.Do("show"));

            // The splash redirects on its own; five seconds are enough for it to leave the screen.
            Game.Do("wait 5");
            Assert.DoesNotContain("Splash", Game.Do("show"));
        }
    }
}
