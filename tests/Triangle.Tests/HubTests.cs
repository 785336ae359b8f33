/*
 * Checks the hub and its screens through Game's text commands: the page carousel and its title,
 * buttons that do nothing yet, the ten-tap easter eggs, the back key's quit prompt, settings save
 * and discard, the language restart, the about links, the help album and the rename and transfer
 * dialogs. Hub brings a newly registered player past the tutorial prompt, and Open performs one
 * tap or command, waits two seconds and returns what show prints, so most steps are a single call
 * whose output is asserted. Each test starts from Hub, or from Game.StartServer and Game.Start, so
 * it begins on a fresh server and prefs file.
 */
using System.IO;
using UnityEngine;
using Oblarel.Triangle;
using Xunit;

namespace Triangle.Tests
{
    public class HubTests
    {
        /// <summary>
        /// Path prefix of the popup dialog's content, for Header/Subject assertions and Options
        /// taps.
        /// </summary>
        const string Popup = "PopupBox/Viewport/Window/Content/";

        // A new player in the hub, the tutorial declined.
        static void Hub()
        {
            Game.ToHub();
            Open(Popup + "Options/Negative");
        }

        // Taps (or runs) and lets the screen settle; what `show` prints then.
        static string Open(string tap)
        {
            // Commands starting with "key ", "type " or "drag " pass through unchanged; anything
            // else is a path to tap, e.g. Open("Pagination/Ranking") runs "tap
            // Pagination/Ranking".
            Game.Do(tap.StartsWith("key ") || tap.StartsWith("type ") || tap.StartsWith("drag ") ? tap : "tap " + tap);
            Game.Do("wait 2");
            return Game.Do("show");
        }

        [Fact]
        public void PagesListTheirButtonsAndTheTitleFollowsThePage()
        {
            Hub();
            // show lists the buttons of every page at once, so one output holds labels from all
            // five pages.
            var show = Game.Do("show");
            Assert.Contains("Titlebar/Subject  \"Game Modes\"", show);
            foreach (var label in new[] { "GameMode/TimeAttack  \"Time Attack\"", "Enhance/Boosters  \"Boosters\"",
                "Theme/Gallery  \"Gallery\"", "Ranking/Event  \"Events\"", "Other/Transfer  \"Transfer Data\"" })
                Assert.Contains(label, show);

            show = Open("Pagination/Ranking");
            Assert.Contains("Titlebar/Subject  \"Rankings\"", show);
            // The pagination markers are toggles: only the shown page's is on.
            Assert.Contains("Pagination/Ranking  [toggle on]", show);
            Assert.Contains("Pagination/GameMode  [toggle off]", show);
            Assert.Contains("Titlebar/Subject  \"More\"", Open("Pagination/Other"));
        }

        // A swipe moves the carousel; let go, it settles on the nearest page, and the title and markers follow.
        [Fact]
        public void SwipingTheCarouselSettlesOnTheNearestPage()
        {
            Hub();
            // A 500-pixel drag to the left moves one page on, to Enhance.
            var show = Open("drag 600,700 100,700");
            Assert.Contains("Titlebar/Subject  \"Enhance\"", show);
            Assert.Contains("Pagination/Enhance  [toggle on]", show);
            // A 100-pixel drag back is too short to reach the previous page, so the carousel
            // settles on Enhance again.
            show = Open("drag 500,700 400,700");
            Assert.Contains("Titlebar/Subject  \"Enhance\"", show);
            Assert.Contains("Pagination/Enhance  [toggle on]", show);
            Assert.Contains("Pagination/GameMode  [toggle on]", Open("drag 100,700 600,700"));
        }

        [Fact]
        public void PlaceholderButtonsOnlyClick()
        {
            Hub();
            foreach (var button in new[] { "GameMode/CountDown", "GameMode/Pvp", "GameMode/Coop", "Ranking/Event" })
            {
                // After each tap the title is still Game Modes and Time Attack is still a button,
                // so nothing navigated or covered the hub.
                var show = Open(button);
                Assert.Contains("Titlebar/Subject  \"Game Modes\"", show);
                Assert.Contains("GameMode/TimeAttack  [button]", show);
            }
        }

        // The easter eggs: the title's version and the settings' language label, tapped ten times.
        [Fact]
        public void TenTapsOpenTheEasterEggs()
        {
            Game.StartServer();
            Game.Start();
            Game.Do("tap Languages/English");
            Game.Do("wait 8");
            // Only the tenth tap opens a popup: i == 10 is false for taps 1 to 9.
            for (var i = 1; i <= 10; i++)
                Assert.Equal(i == 10, Open("Title/Version").Contains("PopupBox/"));

            // Hub starts a new server and game, going on from the title to the hub's settings
            // page.
            Hub();
            Open("Other/Settings");
            for (var i = 1; i <= 10; i++)
                Assert.Equal(i == 10, Open("Settings/Language/Subject").Contains("PopupBox/"));
        }

        [Fact]
        public void BackKeyAsksBeforeQuitting()
        {
            Hub();
            Assert.Contains(Popup + "Header/Subject  \"Quit\"", Open("key Escape"));
            // Declining closes the popup without requesting a quit; the second Escape then
            // confirms, and only that sets QuitRequested.
            Assert.DoesNotContain("PopupBox", Open(Popup + "Options/Negative"));
            Assert.False(Engine.QuitRequested);

            Open("key Escape");
            Open(Popup + "Options/Affirmative");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void SettingsSaveStoresTheChoices()
        {
            Hub();
            Open("Other/Settings");
            Open("ModeB");
            Open("Settings/SFX");
            Open("Settings/BGM");
            // The slider set to 0.75 shows 125% and is stored at save as 1.25.
            var show = Open("type DotSizeRatio/Slider 0.75");
            Assert.Contains("Settings/SFX  \"Off\"", show);
            Assert.Contains("DotSizeRatio/Current  \"125%\"", show);

            Assert.Contains(Popup + "Header/Subject  \"Settings Saved\"", Open("Settings/Save"));
            Assert.Equal(1, PlayerPrefs.GetInt("Settings.ControlMode"));
            Assert.Equal(0, PlayerPrefs.GetInt("Settings.SFX"));
            Assert.Equal(0, PlayerPrefs.GetInt("Settings.BGM"));
            // Nothing is stored until Save, which writes all four choices: ModeB as ControlMode 1,
            // SFX and BGM off as 0.
            Assert.Equal(1.25f, PlayerPrefs.GetFloat("Settings.DotSizeRatio"));
            AudioPlayer.Mixer.GetFloat("BGM", out var bgm);
            // BGM off shows up in the audio mixer as -80 on its BGM parameter.
            Assert.Equal(-80f, bgm);
        }

        [Fact]
        public void SettingsBackWithChangesAsksAndReverts()
        {
            Hub();
            Open("Other/Settings");
            Open("ModeA");
            Open("Settings/SFX");
            Assert.Contains(Popup + "Header/Subject  \"Discard Changes\"", Open("Settings/Back"));
            // Confirming the discard leaves the settings page; the stored values stay as they
            // were, ControlMode 2 and SFX 1, and SFX shows On when reopened.
            Assert.DoesNotContain("Home/Settings/", Open(Popup + "Options/Affirmative"));
            Assert.Equal(2, PlayerPrefs.GetInt("Settings.ControlMode"));
            Assert.Equal(1, PlayerPrefs.GetInt("Settings.SFX"));
            Assert.Contains("Settings/SFX  \"On\"", Open("Other/Settings"));
        }

        [Fact]
        public void LanguageChangeAsksThenRestartsInTheNewLanguage()
        {
            Hub();
            Open("Other/Settings");
            // Picking dropdown index 1 asks first; the restart popup after Save is already in the
            // new language, and the choice is stored then.
            Assert.Contains(Popup + "Header/Subject  \"Change Language\"", Open("type Language/Dropdown 1"));
            Open(Popup + "Options/Affirmative");
            Assert.Contains(Popup + "Header/Subject  \"重新啟動\"", Open("Settings/Save"));
            Assert.Equal(1, PlayerPrefs.GetInt("Settings.Language"));

            Open(Popup + "Options/Affirmative");
            Open(Popup + "Options/Affirmative");
            // After the two confirmations the game restarts, and the title's tap-to-start text is
            // in the new language.
            Game.Do("wait 8");
            Assert.Contains("Title/TapToStart  \"點擊開始\"", Game.Do("show"));
        }

        // Declining the restart puts the language back; with nothing changed, Save stores nothing and Back just leaves.
        [Fact]
        public void SettingsLeftUnchangedNeitherAskNorStore()
        {
            Hub();
            Open("Other/Settings");
            Open("type Language/Dropdown 1");
            var show = Open(Popup + "Options/Negative");
            // Declining puts the dropdown back to index 0, so Save finds no change and shows no
            // popup, and Back leaves without asking.
            Assert.Contains("Language/Dropdown  [dropdown 0]", show);
            Assert.DoesNotContain("PopupBox", Open("Settings/Save"));
            Assert.DoesNotContain("Home/Settings/", Open("Settings/Back"));
            Assert.Equal(0, PlayerPrefs.GetInt("Settings.Language"));
        }

        [Fact]
        public void AboutOpensItsTwoLinks()
        {
            Hub();
            Open("Other/About");
            // The console is redirected because the opened links only reach the console as
            // "[Application.OpenURL]" lines; it is restored before the asserts.
            var console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            Open("Link/Facebook");
            Open("Link/Twitter");
            System.Console.SetOut(console);
            Assert.Contains("[Application.OpenURL] https://www.facebook.com/ExamplePage", log.ToString());
            Assert.Contains("[Application.OpenURL] https://twitter.com/ExampleStudio", log.ToString());
            Assert.Contains("GameMode/TimeAttack  [button]", Open("About/Back"));
        }

        [Fact]
        public void HelpAlbumPagesLeftAndRight()
        {
            Hub();
            Open("Enhance/Traits");
            var show = Open("Traits/Help");
            // Splitting on the description prefix gives one more piece than there are matches, so
            // 5 descriptions means five album pages.
            Assert.Equal(5, show.Split("/Description  \"").Length - 1);
            Assert.Contains("Album/Left  [button, disabled]", show);
            // One step right enables Left; four steps in all reach the fifth, last page, where
            // Right is disabled.
            Assert.Contains("Album/Left  [button]", Open("Album/Right"));
            Open("Album/Right");
            Open("Album/Right");
            Assert.Contains("Album/Right  [button, disabled]", Open("Album/Right"));
            // Tapping the album's backdrop closes it.
            Assert.DoesNotContain("Album", Open("Album/Solid"));
        }

        // The rename InputBox takes a name before OK; the transfer Form's read-only fields are visited before OK.
        [Fact]
        public void CommonDialogsAsTheScreensUseThem()
        {
            Hub();
            const string input = "InputBox/Viewport/Window/Content/";
            // OK is disabled until the input field holds text.
            Assert.Contains(input + "Options/Affirmative  [button, disabled]", Open("Other/Rename"));
            Assert.Contains(input + "Options/Affirmative  [button]", Open("type " + input + "Body/InputField Bob"));
            Open(input + "Options/Negative");

            Open("Other/Transfer");
            const string form = "Form/Viewport/Window/Content/";
            // Confirming the transfer popup opens the Form, which has no Negative option and keeps
            // OK disabled until both fields have been visited.
            var show = Open(Popup + "Options/Affirmative");
            Assert.Contains(form + "Body/Fields/Field[1]/Label  \"Password\"", show);
            Assert.Contains(form + "Options/Affirmative  [button, disabled]", show);
            Assert.DoesNotContain(form + "Options/Negative", show);
            Open("type Field[0]/InputField x");
            show = Open("type Field[1]/InputField x");
            // The fields are read-only, so typing x changes neither value.
            Assert.DoesNotContain("InputField  [input \"x\"]", show);
            Assert.Contains(form + "Options/Affirmative  [button]", show);
            Assert.DoesNotContain("Form/", Open(form + "Options/Affirmative"));
        }
    }
}
