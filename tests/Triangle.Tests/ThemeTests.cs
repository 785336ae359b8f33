/*
 * Tests the skin system (Customization), the theme gallery, the customize screen and the hit
 * charts against the server at TRIANGLE_SERVER. Hub brings a new player to the hub and, if asked,
 * claims the free gift of TP that purchases need. Buy and Close walk through a purchase popup, and
 * Profile reads the account back from the server to check what was stored. Two tests point
 * TRIANGLE_SERVER at an empty local server or at an unreachable port for one step, then set it
 * back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Oblarel.Triangle;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.General.UI.ThemeGallery;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Triangle.Tests
{
    // Themes: the equipped skins loaded at start, the gallery, customize and the hit charts, against the server stand-in.
    public class ThemeTests
    {
        /// <summary>
        /// Affirmative button of the popup, used to confirm purchases, gifts and errors.
        /// </summary>
        const string Ok = "PopupBox/Viewport/Window/Content/Options/Affirmative";
        static readonly HttpClient Http = new HttpClient();

        // What the gameplay looks up in the skins (GetGraphical/GetTextual callers), by component type.
        static readonly string[][] Keys = {
            new[] { "VFX.SpeedLine", "VFX.FocusLine", "VFX.Fragment", "Mastermind" },
            "Regular_A Regular_B Regular_C Regular_D Regular_E Bonus Killer Wild".Split(' ').Select(c => "Dot." + c).ToArray(),
            new[] { "BonusBox.Triangle", "ComboBox.Background", "ComboBox.Timer", "ProgressBox.Background", "ProgressBox.Wheel",
                "ProgressBox.Fill", "Radar.Background", "Infobar.Background", "DescriptionBox.FlashLight", "Booster.Sandglass",
                "Booster.Killer", "Booster.Wild", "Watermark.One", "Watermark.Two", "Watermark.Three", "Watermark.Four",
                "Watermark.Five", "Watermark.Sandglass", "Watermark.Killer", "Watermark.Wild" } };
        /// <summary>
        /// Text keys, each expected to carry a font.
        /// </summary>
        static readonly string[] Textuals = { "ComboBox.Text", "ReadyBox.Noumenon", "ReadyBox.Replicate", "Indicator.Text",
            "DescriptionBox.Text", "Infobar.TimerBox.Time", "Infobar.Scoreboard.Score" };

        static JsonNode Profile()
        {
            // Same account address as in StoreTests, without a sub-path.
            var url = string.Format("{0}/api/devices/{1}?token={2}", Environment.GetEnvironmentVariable("TRIANGLE_SERVER"),
                PlayerPrefs.GetString("UniqueID"), PlayerPrefs.GetString("Token"));
            return JsonNode.Parse(Http.GetStringAsync(url).Result);
        }

        // A new player in the hub (tutorial declined), with the free gift's 250 TP if asked.
        static void Hub(bool gift = true)
        {
            Game.ToHub();
            // The notice board is dismissed before the tutorial offer is declined.
            Game.Do("tap NoticeBoard/Viewport/Primary/Content/Options/Affirmative");
            Game.Do("wait 1");
            Game.Do("tap PopupBox/Viewport/Window/Content/Options/Negative");
            Game.Do("wait 1");
            if (!gift) return;
            Game.Do("tap Dashboard/Gift");
            Game.Do("wait 1");
            Game.Do("tap " + Ok);
            Game.Do("wait 5");
            // The final Ok of the gift flow lies under the screen-space overlay canvas.
            Game.Do("tap Canvas (ScreenSpaceOverlay)/" + Ok);
        }

        // In the gallery: a filter, a component's box, then yes to the purchase.
        static string Buy(string filter, string id)
        {
            // The filter is chosen first so that the component's box is shown.
            Game.Do("tap FilterButtons/" + filter);
            Game.Do("tap CustomComponentBox[" + id + "]/Hitbox");
            Game.Do("wait 1");
            Game.Do("tap " + Ok);
            Game.Do("wait 2");
            return Game.Do("show");
        }

        static void Close()
        {
            Game.Do("tap " + Ok);
            Game.Do("wait 1");
        }

        [Fact]
        public void StartLoadsTheEquippedSkinsWithEveryKeyTheGameplayLooksUp()
        {
            Hub(false);
            Assert.True(Customization.IsReady);
            foreach (var key in Keys.SelectMany(k => k))
                Assert.NotNull(Customization.GetGraphical(key));
            foreach (var key in Textuals)
                Assert.NotNull(Customization.GetTextual(key).font);
            // A new player has the Classic dots equipped.
            Assert.Equal("Textures/Gameplay/Classic/Dots/Regular_A", Customization.GetGraphical("Dot.Regular_A").texture.name);
            // BonusBox.Triangle's sprite is checked with the situation set to Bonus.
            Customization.Situation = Situation.Bonus;
            Assert.NotNull((Customization.GetGraphical("BonusBox.Triangle") as ImageData).sprite);
        }

        [Fact]
        public void GallerySellsComponentsForTrianglePointsAndMovesOnToCustomize()
        {
            Hub();
            Game.Do("tap Theme/Gallery");
            Game.Do("wait 3");
            var show = Game.Do("show");
            Assert.Contains("CustomComponentBox[ILL000003]/Subject  \"Deep Blue\"", show);
            Assert.DoesNotContain("CustomComponentBox[DOT000002]", show);
            var banner = Program.Instance.GetComponentInChildren<GalleryOverview>().transform.Find("Banner").GetComponent<Image>();
            var first = banner.sprite;
            Game.Do("wait 3");
            // Within three seconds the banner moves on to another sprite.
            Assert.NotEqual(first.name, banner.sprite.name);
            // A destroyed Unity object compares equal to null, so this shows that the earlier
            // banner sprite was destroyed.
            Assert.True(first == null);   // the banner shown before is destroyed

            show = Buy("ButtonDots", "DOT000002");
            Assert.Contains("\"Purchase Complete\"", show);
            // The 250 TP from the gift minus the 150 for the dots leaves 100, both on screen and
            // on the server.
            Assert.Contains("TrianglePoint/Quantity  \"100\"", show);
            var profile = Profile();
            Assert.Equal(100, (int)profile["trianglePoint"]);
            Assert.Equal("DOT000002", (string)profile["ownedComponents"][0]["_id"]);

            Close();
            Game.Do("tap CustomComponentBox[DOT000002]/Hitbox");
            Game.Do("wait 1");
            // A component that is already owned is not sold again.
            Assert.Contains("\"Already Owned\"", Game.Do("show"));
            Close();
            Game.Do("tap MainGalleryView/Customize");
            Game.Do("wait 3");
            // Customize still shows the default dots until something else is equipped.
            Assert.Contains("MainView/Content/Overview/Components/Content/CustomComponentBox[]/Subject  \"Classic Dots\"", Game.Do("show"));
        }

        // A server with no theme and a banner feed with no item: the gallery opens empty and goes back.
        [Fact]
        public void GalleryOpensWithNoThemeAndNoBanner()
        {
            Hub(false);
            // A minimal local server on port 0, so the system picks a free port; after it starts,
            // Urls.First gives the bound address.
            var empty = WebApplication.CreateSlimBuilder().Build();
            empty.Urls.Add("http://127.0.0.1:0");
            empty.MapGet("/api/themes", () => "{\"_array\":[]}");
            empty.MapGet("/category/banners/feed", () => "<rss><channel></channel></rss>");
            empty.StartAsync().Wait();
            var server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", empty.Urls.First());
            // The gallery is opened on another thread with a 30-second limit, so a hang fails the
            // test instead of blocking it; the finally restores the address and stops the server
            // even if the assert fails.
            try { Assert.True(Task.Run(() => { Game.Do("tap Theme/Gallery"); Game.Do("wait 3"); }).Wait(30000), "the gallery hangs"); }
            finally { Environment.SetEnvironmentVariable("TRIANGLE_SERVER", server); empty.StopAsync().Wait(); }
            Assert.DoesNotContain("LoadingBox", Game.Do("show"));
            Game.Do("tap MainGalleryView/Back");
            Game.Do("wait 2");
            Assert.Contains("Theme/Gallery", Game.Do("show"));
        }

        [Fact]
        public void GalleryRefusesWhatThePointsDoNotCover()
        {
            Hub(false);
            Game.Do("tap Theme/Gallery");
            Game.Do("wait 3");
            var show = Buy("ButtonSFX", "SFX000002");
            Assert.Contains("\"Purchase Failed\"", show);
            // Without the gift the player has no TP: the purchase fails and nothing is owned.
            Assert.Empty(Profile()["ownedComponents"].AsArray());
        }

        [Fact]
        public void CustomizeEquipsAnOwnedComponentAndTheGameUsesIt()
        {
            Hub();
            Game.Do("tap Theme/Gallery");
            Game.Do("wait 3");
            Buy("ButtonDots", "DOT000002");
            Close();
            Game.Do("tap MainGalleryView/Back");
            Game.Do("wait 2");

            Game.Do("tap Theme/Customize");
            Game.Do("wait 3");
            Game.Do("tap CustomComponentBox[]/Hitbox#2");
            Game.Do("wait 1");
            Assert.Contains("Inventory/Catalog/Label/Text  \"Dots\"", Game.Do("show"));
            Game.Do("tap CustomPartBox[Dot]/Hitbox");
            Game.Do("wait 1");
            // After picking the Dot part, the equipped Dot box shows the bought Neon Dots.
            Assert.Contains("CustomComponentBox[]/Subject  \"Neon Dots\"", Game.Do("show"));
            Game.Do("tap MainView/Back");
            Game.Do("wait 2");

            // Leaving customize stores the choice in PlayerPrefs and on the server, and the game
            // switches to the Neon texture at once.
            Assert.Equal("DOT000002", PlayerPrefs.GetString("Customize.SetA.Dot"));
            Assert.Equal("DOT000002", (string)Profile()["equipped"]["Dot"]);
            Assert.Equal("Textures/Gameplay/Neon/Dots/Regular_A", Customization.GetGraphical("Dot.Regular_A").texture.name);

            // Starting again from the saved prefs loads the equipped Neon dots back in.
            Game.Start(File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")));
            Game.Do("wait 8");
            Game.Do("tap Title/Hitbox");
            Game.Do("wait 5");
            Assert.True(Customization.IsReady);
            Assert.Equal("Textures/Gameplay/Neon/Dots/Regular_A", Customization.GetGraphical("Dot.Regular_A").texture.name);
        }

        // Equipped in Customize, a sound skin's clips are what the audio player plays, also after a restart.
        [Fact]
        public void CustomizeHandsAnEquippedSoundSkinToTheAudioPlayer()
        {
            Hub();
            Game.Do("tap Theme/Gallery");
            Game.Do("wait 3");
            Buy("ButtonSFX", "SFX000002");
            Close();
            Game.Do("tap MainGalleryView/Back");
            Game.Do("wait 2");
            // Each pass picks a part and then leaves: first the Neon SFX, then the Illustration
            // part, after which the drip is the default Classic clip.
            foreach (var (part, skin) in new[] { ("SFX", "Neon"), ("Illustration", "Classic") })   // Neon Clicks, then the default
            {
                Game.Do("tap Theme/Customize");
                Game.Do("wait 3");
                Game.Do("tap CustomComponentBox[]/Hitbox#5");
                Game.Do("wait 1");
                Game.Do("tap CustomPartBox[" + part + "]/Hitbox");
                Game.Do("wait 1");
                Game.Do("tap MainView/Back");
                Game.Do("wait 2");
                Assert.Equal("Audio/" + skin + "/SFX.Drip", Drip());
                // Resuming from the saved prefs keeps the same clip.
                Game.Resume(File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")));
                Game.Do("tap NoticeBoard/Viewport/Primary/Content/Options/Affirmative");
                Assert.Equal("Audio/" + skin + "/SFX.Drip", Drip());
            }
        }

        // The clip the audio player plays for SFX.Drip.
        static string Drip()
        {
            var player = AudioPlayer.Instance.transform;
            // Finds the first child of the audio player whose name starts with "SFX.Drip " and
            // returns the name of its clip; First throws if there is none.
            return Enumerable.Range(0, player.childCount).Select(player.GetChild).First(c => c.name.StartsWith("SFX.Drip ")).GetComponent<AudioSource>().clip.name;
        }

        [Fact]
        public void HitChartsRankTheSoldComponentsAllTimeAndMonthly()
        {
            Hub();
            Game.Do("tap Theme/Gallery");
            Game.Do("wait 3");
            Buy("ButtonDots", "DOT000002");
            Close();
            Buy("ButtonSFX", "SFX000002");
            Close();
            Game.Do("tap MainGalleryView/Back");
            Game.Do("wait 2");

            Game.Do("tap Ranking/VisualHitChart");
            Game.Do("wait 2");
            var show = Game.Do("show");
            Assert.Contains("Chart/Viewport/Content/CustomPartBox[None]/Subject  \"Neon Dots\"", show);
            // Neon Dots heads the visual chart in both the all-time and the monthly ranking.
            Assert.Contains("CustomPartBox[None]/Medal/Ordinal  \"ST\"", show);
            Game.Do("tap Categories/Monthly");
            Game.Do("wait 2");
            Assert.Contains("CustomPartBox[None]/Subject  \"Neon Dots\"", Game.Do("show"));
            Game.Do("tap VisualHitChart/Back");
            Game.Do("wait 2");

            var server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
            // Port 1 refuses the connection, so the auditory chart shows a connection error; the
            // real address is set back before the popup is dismissed.
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", "http://127.0.0.1:1");
            Game.Do("tap Ranking/AuditoryHitChart");
            Game.Do("wait 2");
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", server);
            Assert.Contains("Subject  \"Connection - Error\"", Game.Do("show"));
            Game.Do("tap " + Ok);
            Game.Do("wait 2");
            show = Game.Do("show");
            // Once the error is dismissed, the auditory chart lists Neon Clicks and none of the
            // visual components.
            Assert.Contains("CustomPartBox[None]/Subject  \"Neon Clicks\"", show);
            Assert.DoesNotContain("Neon Dots", show);
        }
    }
}
