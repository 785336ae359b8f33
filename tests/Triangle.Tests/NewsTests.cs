/*
 * Checks the hub's online parts against the server at TRIANGLE_SERVER: the top-player rankings per
 * period, the daily notice board, the bulletin board, rotating banner ads, the timed gift,
 * enforced interstitials and the premium shop. Server sends raw requests to the device API, and
 * Score uses it to register other players or set the current player's best score. Log captures
 * what the game writes to the console during a run of commands, which is how opened links and ad
 * events are seen. Some tests swap TRIANGLE_SERVER to an unreachable address around a single step
 * and put it back, and some edit PlayerPrefs timestamps directly to move the game past its
 * cooldowns.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Oblarel.Triangle.General.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Xunit;

namespace Triangle.Tests
{
    // Rankings, news, ads and the premium shop, on the hub, against the game server stand-in.
    public class NewsTests
    {
        const string Box = "PopupBox/Viewport/Window/Content/";
        const string Notices = "NoticeBoard/Viewport/Primary/Content/";
        /// <summary>
        /// Bulletins are named in show's paths by their link, so this prefix picks out one
        /// bulletin.
        /// </summary>
        const string Update = "Bulletin[https://news.example/2018/01/update-3-0/]/";
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// A POST body is sent form-encoded and any other body as JSON; path is appended to
        /// /api/devices, so "" targets the collection and "/id?token=..." one device; the reply is
        /// parsed as JSON.
        /// </summary>
        static JsonNode Server(string path, string method = "GET", string body = null)
        {
            var message = new HttpRequestMessage(new HttpMethod(method), Environment.GetEnvironmentVariable("TRIANGLE_SERVER") + "/api/devices" + path);
            if (body != null) message.Content = new StringContent(body, Encoding.UTF8, method == "POST" ? "application/x-www-form-urlencoded" : "application/json");
            return JsonNode.Parse(Http.Send(message).Content.ReadAsStringAsync().Result);
        }

        // Another player with that best score (or the player of this device, when name is null).
        static void Score(string name, int point)
        {
            // A name registers a new device whose device id and username are both that name, and
            // its uniqueId and token come back in the reply; a null name uses the device the game
            // saved.
            var user = name == null ? null : Server("", "POST", "deviceId=" + name + "&username=" + name);
            string id = name == null ? PlayerPrefs.GetString("UniqueID") : (string)user["uniqueId"];
            string token = name == null ? PlayerPrefs.GetString("Token") : (string)user["token"];
            // Sets the username with the score, the helper's default name for the current player.
            Server("/" + id + "?token=" + token, "PUT", "{\"username\":\"" + (name ?? "Alice") + "\",\"point\":" + point + "}");
        }

        // The hub of a new player who declined the tutorial.
        static void Hub()
        {
            Game.ToHub();
            Game.Do("tap " + Box + "Options/Negative");
            // Waits for the tutorial popup to close before the test's own taps.
            Game.Do("wait 1");
        }

        // What the game writes to the console (Debug.Log, Application.OpenURL) while the commands run.
        internal static string Log(params string[] commands)
        {
            // The finally puts the previous writer back even when a command fails Game.Do's
            // assert.
            var previous = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { foreach (var command in commands) Game.Do(command); }
            finally { Console.SetOut(previous); }
            return log.ToString();
        }

        [Fact]
        public void TopPlayersShowTheBoardAndTheOwnPlaceOfEachPeriodAndRetryAfterAnError()
        {
            Hub();
            Score("Bob", 700);
            Game.Do("tap Ranking/TopPlayers");
            Game.Do("wait 2");
            // The player has no score yet, so the current rank shows "-".
            Assert.Contains("CurrentRank/Value  \"-\"", Game.Do("show"));   // not on the board yet
            Score(null, 500);
            foreach (var tab in new[] { "Weekly", "Daily", "All" })
            {
                Game.Do("tap Categories/" + tab);
                var shown = Game.Do("show");
                // show prints each element on its own line with its full path, so matching two
                // adjacent lines ties the rank 1 and the name to the same box.
                Assert.Contains("TopUsers/Viewport/Content/RankBox/Rank  \"1.\"\nProgram/Home/TopPlayers/TopUsers/Viewport/Content/RankBox/Username  \"Bob\"", shown);
                Assert.Contains("NearbyUsers/Viewport/Content/RankBox/Username  \"Alice\"\nProgram/Home/TopPlayers/NearbyUsers/Viewport/Content/RankBox/Value  \"500\"", shown);
                Assert.Contains("CurrentScore/Value  \"500\"", shown);
                Assert.Contains("CurrentRank/Value  \"2\"", shown);
            }

            var server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
            // Only the Daily tap and its wait see the failing address; the real one returns before
            // the error popup's retries, which then load the board again.
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", "http://127.0.0.1:1");
            Game.Do("tap Categories/Daily");
            Game.Do("wait 1");
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", server);
            var failed = Game.Do("show");
            Assert.Contains("Subject  \"Connection - Error\"", failed);
            Assert.DoesNotContain("RankBox", failed);
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 1");
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 1");
            Assert.Contains("TopUsers/Viewport/Content/RankBox/Username  \"Bob\"", Game.Do("show"));
            Assert.Contains("NearbyUsers/Viewport/Content/RankBox/Username  \"Alice\"", Game.Do("show"));
        }

        [Fact]
        public void NoticeBoardShowsTheNoticesOnceADayUntilNotWantedToday()
        {
            Hub();
            var shown = Game.Do("show");
            Assert.Contains(Notices + "Subject/Label  \"Notices\"", shown);
            Assert.Contains("Content/Notice[1]/Image (Template)(Clone)  [image]", shown);
            Assert.DoesNotContain("Notice[2]", shown);   // the Chinese notice is left out
            // A tap on the first notice opens its link, seen in the captured console.
            Assert.Contains("[Application.OpenURL] https://news.example/2018/01/update-3-0/", Log("tap Notice[0]/Image (Template)(Clone)"));
            Assert.DoesNotContain("OpenURL", Log("tap Notice[1]/Image (Template)(Clone)"));   // an image without a link

            // Ticking the box and confirming closes the board and stores the flag.
            Game.Do("tap " + Notices + "DontShowAgainToday");
            Game.Do("tap " + Notices + "Options/Affirmative");
            Game.Do("wait 2");
            Assert.DoesNotContain("NoticeBoard", Game.Do("show"));
            Assert.Equal(1, PlayerPrefs.GetInt("NoticeBoard.DontShowAgainToday"));

            var prefs = JsonNode.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")));
            Assert.DoesNotContain("NoticeBoard", Game.Resume(prefs.ToJsonString()));
            // The board stays away on the same day even when the saved dates are read under th-TH.
            Assert.DoesNotContain("NoticeBoard", Game.InCulture("th-TH", () => Game.Resume(prefs.ToJsonString())));
            // The last login moved to yesterday brings the board back with the box unticked.
            prefs["Profile.LastLoginDate"] = DateTime.Today.AddDays(-1).ToString();
            Assert.Contains(Notices + "DontShowAgainToday  [toggle off]", Game.Resume(prefs.ToJsonString()));

            // A notice feed that can't be read leaves the hub without a board.
            Game.Start(prefs.ToJsonString());
            Game.Do("wait 8");
            Game.Do("tap Title/Hitbox");
            Game.Do("wait 0.3");   // logged in; the hub asks for the notices half a second on
            var server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
            // The address is swapped only around the wait, so the notice request fails while the
            // login before it has already succeeded.
            Environment.SetEnvironmentVariable("TRIANGLE_SERVER", "http://127.0.0.1:1");
            try { Game.Do("wait 5"); }
            finally { Environment.SetEnvironmentVariable("TRIANGLE_SERVER", server); }
            shown = Game.Do("show");
            Assert.Contains("Titlebar/Subject  \"Game Modes\"", shown);
            Assert.DoesNotContain("NoticeBoard", shown);
        }

        [Fact]
        public void BulletinBoardListsTheBulletinsWhichOpenToTheirTextImagesAndLinks()
        {
            Hub();
            Game.Do("tap Dashboard/News");
            Game.Do("wait 3");
            var shown = Game.Do("show");
            Assert.Contains(Update + "Brief/Subject  \"Version 3.0 is out\"", shown);
            Assert.Contains("Bulletin[https://news.example/2018/01/theme-gallery/]/Brief/Subject  \"Theme gallery opens\"", shown);
            // The Chinese bulletin is left out, and details stay hidden until a bulletin is
            // opened.
            Assert.DoesNotContain("update-3-0-zh", shown);
            Assert.DoesNotContain("Details", shown);

            Game.Do("tap " + Update + "Brief");
            shown = Game.Do("show");
            Assert.Contains(Update + "Details/Image (Template)(Clone)  [image]", shown);
            Assert.Contains(Update + "Details/Paragraph (Template)(Clone)  \"Puzzle Mania, themes and a new hub are here: read the notes on our site.\"", shown);
            Assert.Contains("[Application.OpenURL] https://news.example/2018/01/update-3-0/", Log("tap " + Update + "Details/Paragraph (Template)(Clone)"));
            // Tapping the brief again folds the details away.
            Game.Do("tap " + Update + "Brief");
            Assert.DoesNotContain("Details", Game.Do("show"));

            Game.Do("tap BulletinBoard/Back");
            Game.Do("wait 2");
            Assert.DoesNotContain("BulletinBoard", Game.Do("show"));
        }

        [Fact]
        public void BannerAdsRotateTheFeedImagesAndATapOpensTheirLink()
        {
            Hub();
            // Sprite is a UnityEngine.Object, whose == compares equal to null once destroyed; the
            // assert at the end relies on this.
            var first = Program.Instance.GetComponentInChildren<BannerAds>().transform.Find("Content").GetComponent<Image>().sprite;
            Assert.True(first != null);
            int opened = 0;
            for (int i = 0; i < 6; i++)
                if (Log("tap BannerAds/Content", "wait 1").Contains("[Application.OpenURL] https://news.example/2018/01/theme-gallery/")) opened++;
            Assert.InRange(opened, 2, 4);   // 3 s of the linked banner, 3 s of the other one
            Assert.True(first == null);   // the banner shown before is destroyed
        }

        [Fact]
        public void GiftGives250TrianglePointsSyncedWithTheServerThenWaitsTenMinutes()
        {
            Hub();
            Game.Do("tap Dashboard/Gift");
            Game.Do("wait 1");
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 2");
            var shown = Game.Do("show");
            Assert.Contains("Header/Subject  \"Gift Received\"", shown);
            Assert.Contains("TrianglePoint/Value  \"250\"", shown);
            Assert.DoesNotContain("/Caution", shown);   // no widget's mark while the gift cools down
            // The gift's 250 points are on the server record as well.
            Assert.Equal(250, (int)Server("/" + PlayerPrefs.GetString("UniqueID") + "?token=" + PlayerPrefs.GetString("Token"))["trianglePoint"]);
            Game.Do("tap " + Box + "Options/Affirmative");
            var prefs = File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS"));
            // Resumed under th-TH on the saved prefs, the gift is still cooling down.
            Assert.Contains("Dashboard/Gift  [button, disabled]", Game.InCulture("th-TH", () => Game.Resume(prefs)));

            foreach (var minutesAgo in new[] { 9, 11 })
            {
                // Rewinds the gift's saved time; opening and leaving the news page makes the hub
                // redraw the button.
                PlayerPrefs.SetString("PeriodicalVideo.DateTime", DateTime.Now.AddMinutes(-minutesAgo).ToString());
                Game.Do("tap Dashboard/News");
                Game.Do("wait 2");
                Game.Do("tap BulletinBoard/Back");
                Game.Do("wait 2");
                shown = Game.Do("show");
                // 9 minutes ago is inside the ten-minute wait, so the gift is disabled without its
                // mark; 11 minutes ago enables it and shows the mark.
                Assert.Contains(minutesAgo < 10 ? "Dashboard/Gift  [button, disabled]" : "Dashboard/Gift  [button]", shown);
                Assert.Equal(minutesAgo > 10, shown.Contains("Dashboard/Gift/Caution"));
            }
        }

        [Fact]
        public void InterstitialComesWithEachPageUnlessNoAds()
        {
            Hub();
            var log = Log("tap Dashboard/News", "wait 2", "tap BulletinBoard/Back", "wait 2");   // within 7 minutes of the start
            Assert.Contains("No Enforced Interstitial. Cooldown left: ", log);
            Assert.DoesNotContain("HandleInterstitialLoaded", log);
            // Moving the saved time 8 minutes back gets past the cooldown, so the next page change
            // loads an interstitial.
            PlayerPrefs.SetString("EnforcedInterstitial.DateTime", DateTime.Now.AddMinutes(-8).ToString());
            Assert.Contains("HandleInterstitialLoaded event received.", Log("tap Dashboard/News", "wait 2", "tap BulletinBoard/Back", "wait 2"));
            // With NoAds set, no interstitial loads even though the cooldown has passed.
            PlayerPrefs.SetInt("NoAds", 1);
            Assert.DoesNotContain("HandleInterstitialLoaded", Log("tap Dashboard/News", "wait 2"));
        }

        [Fact]
        public void PremiumListsTheProductsRefusedPurchasesGrantNothingAndAPaidNoAdsIsKept()
        {
            // Prefix of a product box; the product's remaining id and a closing bracket complete
            // it.
            const string Product = "Premium/Scroll View/Viewport/Content/ProductBox[com.oblarel.triangle.";
            Hub();
            // The crystal tap opens a popup whose confirmation leads to the premium page.
            Game.Do("tap StatusBar/Crystal");
            Game.Do("wait 1");
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 4");

            // The refused purchase grants nothing: crystals stay at 0 and NoAds stays unset.
            Assert.Contains("Purchase of com.oblarel.triangle.crystal_pack.01 failed: ProductUnavailable", Log("tap " + Product + "crystal_pack.01]", "wait 1"));
            Assert.Contains("Crystal/Value  \"0\"", Game.Do("show"));
            Assert.Equal(0, PlayerPrefs.GetInt("NoAds"));
            Game.Do("tap Premium/Restore");
            Assert.Contains("Header/Subject  \"Restore Failed\"", Game.Do("show"));

            // Marks the no-ads product as owned in StandInStore; reopening the premium page picks
            // it up and stores NoAds as 1, while crystals stay 0.
            StandInStore.MarkPaid("com.oblarel.triangle.noads");
            try
            {
                Game.Do("tap Premium/Back");
                Game.Do("wait 2");
                Game.Do("tap Dashboard/Premium");
                Game.Do("wait 2");
                // The finally unmarks the product, so later tests see it unpaid.
                Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
                Assert.Contains("Crystal/Value  \"0\"", Game.Do("show"));
            }
            finally { StandInStore.MarkPaid("com.oblarel.triangle.noads", false); }
        }
    }
}
