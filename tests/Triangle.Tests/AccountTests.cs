/*
 * Drives the game through Game's text commands (tap, type, wait, show) and checks both what the
 * screen prints and what the server stores for the device. It covers the title's version check,
 * the first start's import and naming, a failed login, rename, transfer to another device,
 * clearing the token, the bank sync and stamina. Server and Profile reach the device records over
 * HTTP at whatever address TRIANGLE_SERVER holds when they are called, with the UniqueID and Token
 * the game saved in PlayerPrefs. Each test starts a fresh server, directly or through ToHub, and
 * runs the game on a new prefs file.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Triangle.Tests
{
    // The player's account against the game server stand-in: title, register, login, rename, transfer, bank, stamina.
    public class AccountTests
    {
        /// <summary>
        /// Path prefix of the popup dialog's content, joined with Header/Subject for assertions and
        /// with Options/Affirmative or Options/Negative for taps.
        /// </summary>
        const string Box = "PopupBox/Viewport/Window/Content/";
        /// <summary>
        /// Prefs of a player who has played before, so the game opens on the title without the
        /// Languages/English choice the first-start tests tap through.
        /// </summary>
        const string Returning = "{\"IsFirstPlay\":0,\"Settings.Language\":0}";
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// GET when json is null, otherwise PUT with json as the body; path carries the device id
        /// and "?token=", so Server(id + "?token=" + token, json) overwrites fields of that
        /// device's record.
        /// </summary>
        static string Server(string path, string json = null)
        {
            var url = Environment.GetEnvironmentVariable("TRIANGLE_SERVER") + "/api/devices/" + path;
            var message = new HttpRequestMessage(json == null ? HttpMethod.Get : HttpMethod.Put, url);
            if (json != null) message.Content = new StringContent(json, Encoding.UTF8, "application/json");
            // Blocks on Send and .Result and returns the body text without checking the status
            // code, so a failed call reaches the caller as whatever text the server sent.
            return Http.Send(message).Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// A null id or token falls back to what the game saved, so Profile() follows the current
        /// device while Profile(oldId, oldToken) still reads an earlier record after the prefs have
        /// moved on.
        /// </summary>
        static JsonNode Profile(string id = null, string token = null)
        {
            return JsonNode.Parse(Server((id ?? PlayerPrefs.GetString("UniqueID")) + "?token=" + (token ?? PlayerPrefs.GetString("Token"))));
        }

        // A new player in the hub, the tutorial declined.
        static void ToHub()
        {
            Game.ToHub();
            Game.Do("tap " + Box + "Options/Negative");
        }

        /// <summary>
        /// The whole prefs file that Game.Start last set, as JSON text, so a test can resume the
        /// same saved state later.
        /// </summary>
        static string Prefs() { return File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")); }

        // Saved prefs with the stamina store (PII) at the given value, last updated that many seconds ago.
        static string WithStamina(string prefs, int stamina, int secondsAgo)
        {
            // PII is a JSON string stored inside the prefs JSON, so it is built as text; the
            // doubled braces escape string.Format, and {1} prints the DateTime in the current
            // culture.
            var node = JsonNode.Parse(prefs);
            node["PII"] = string.Format("{{\"nickname\":\"Alice\",\"stamina\":{0},\"maxStamina\":5,\"lastUpdateTime\":\"{1}\"}}",
                stamina, DateTime.Now.AddSeconds(-secondsAgo));
            return node.ToJsonString();
        }

        /// <summary>
        /// Each case starts the title against a server reporting that version, or against no server
        /// at all, and expects that popup text while the title's Hitbox is still on screen.
        /// </summary>
        [Theory]
        [InlineData("3.0.2", "\"Update Required\"")]
        [InlineData("3.0.0", "\"Welcome!\"")]
        [InlineData(null, "\"Connection Error\"")]
        public void TitleLetsOnlyTheLatestOrANewerVersionGoOn(string serverVersion, string shown)
        {
            // The server starts before the address is swapped, because StartServer writes
            // TRIANGLE_SERVER itself; the finally puts the real address back for the helpers and
            // later tests.
            Game.StartServer(serverVersion);
            var server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
            // Points the game at an address where the connection fails, giving the "Connection
            // Error" case.
            if (serverVersion == null) Environment.SetEnvironmentVariable("TRIANGLE_SERVER", "http://127.0.0.1:1");
            try
            {
                Game.Start(Returning);
                Game.Do("wait 8");
                Game.Do("tap Title/Hitbox");
                Game.Do("wait 3");
                Assert.Contains(shown, Game.Do("show"));
                Assert.Contains("Title/Hitbox", Game.Do("show"));
            }
            finally { Environment.SetEnvironmentVariable("TRIANGLE_SERVER", server); }
        }

        [Fact]
        public void FirstStartImportsTheOldVersionDataRegistersNamesAndLogsIn()
        {
            Game.StartServer();
            // Prefs of the old version only: levelup_1 holds a nested JSON string, and there is no
            // UniqueID, so the title tap registers a new device.
            Game.Start("{\"levelup_1\":\"{\\\"level\\\":3,\\\"prestige\\\":10}\",\"highscore\":1234,\"triangle_point\":500}");
            Game.Do("tap Languages/English");
            Game.Do("wait 8");
            Game.Do("tap Title/Hitbox");
            Game.Do("wait 3");
            // The record already exists under the name GUEST after the title tap, before any name
            // is typed.
            Assert.Equal("GUEST", (string)Profile()["username"]);
            Game.Do("type InputBox/Viewport/Window/Content/Body/InputField Alice");
            Game.Do("tap InputBox/Viewport/Window/Content/Options/Affirmative");
            Game.Do("wait 5");

            var profile = Profile();
            Assert.Equal("Alice", (string)profile["username"]);
            Assert.Equal(500, (int)profile["trianglePoint"]);
            Assert.Equal(1234, (int)profile["point"]);
            Assert.Equal(3, (int)profile["traits"][0]["level"]);
            Assert.Equal(2, (int)profile["prestige"]);   // levelup_1's prestige 10, five a level
            // The product is 1 when both flags are 1, so one assert covers both.
            Assert.Equal(1, PlayerPrefs.GetInt("IsDataMigrated") * PlayerPrefs.GetInt("IsRenamed"));
            var show = Game.Do("show");
            // show prints each element's path, two spaces, then its quoted text.
            Assert.Contains("StatusBar/TrianglePoint/Value  \"500\"", show);
            Assert.DoesNotContain("Title/Hitbox", show);
            Game.Do("tap Enhance/Traits");
            Game.Do("wait 1");
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 3/30\"", Game.Do("show"));
        }

        [Fact]
        public void ALoginErrorOffersARetry()
        {
            Game.StartServer();
            // The fresh server has no device "nobody", so login fails and the popup carries the
            // server's message.
            var show = Game.Resume("{\"IsFirstPlay\":0,\"UniqueID\":\"nobody\",\"Token\":\"x\",\"IsDataMigrated\":1,\"IsRenamed\":1}");
            Assert.Contains(Box + "Header/Subject  \"Login Failed\"", show);
            Assert.Contains("Device not found.", show);

            // Retrying with the same unknown id fails again, and the same popup returns.
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 3");
            Assert.Contains(Box + "Header/Subject  \"Login Failed\"", Game.Do("show"));
        }

        [Fact]
        public void OtherPageRenamesThePlayer()
        {
            ToHub();
            Game.Do("tap Other/Rename");
            Game.Do("wait 1");
            Game.Do("type InputBox/Viewport/Window/Content/Body/InputField Bobby");
            Game.Do("tap InputBox/Viewport/Window/Content/Options/Affirmative");
            Game.Do("wait 3");
            Assert.Equal("Bobby", (string)Profile()["username"]);
            Assert.DoesNotContain("InputBox", Game.Do("show"));
        }

        [Fact]
        public void TransferMovesTheAccountToAnotherDeviceAndTheOldOneMayRegisterAnew()
        {
            ToHub();
            // Captured before the transfer, because the game started on the other device
            // overwrites PlayerPrefs and the prefs file path.
            string oldDevice = Prefs(), oldId = PlayerPrefs.GetString("UniqueID"), oldToken = PlayerPrefs.GetString("Token");
            // Values only the server holds, so the other device can only show 250 points and trait
            // level 3 if it loaded the account from the server.
            Server(oldId + "?token=" + oldToken, "{\"trianglePoint\":250,\"traits\":[{\"_type\":0,\"level\":3}]}");
            Game.Do("tap Other/Transfer");
            Game.Do("wait 1");
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 3");
            var fields = "Form/Viewport/Window/Content/Body/Fields/Field[{0}]/InputField";
            var show = Game.Do("show");
            // The transfer form shows the id and a six-digit password as read-only input fields;
            // the regexes lift them from show's "[input \"...\"]" lines.
            string id = Regex.Match(show, @"Field\[0\]/InputField  \[input ""(\d+)""").Groups[1].Value;
            string password = Regex.Match(show, @"Field\[1\]/InputField  \[input ""(\d{6})""").Groups[1].Value;
            Assert.True(id != "" && password != "");

            // The game started next reports "another-device" as its device; the finally clears it
            // so later starts use the default again.
            Environment.SetEnvironmentVariable("TRIANGLE_DEVICE_ID", "another-device");
            try
            {
                Game.Start(Returning);
                Game.Do("wait 8");
                Game.Do("tap Title/Transfer");
                Game.Do("wait 1");
                Game.Do("type " + string.Format(fields, 0) + " " + id);
                Game.Do("type " + string.Format(fields, 1) + " " + password);
                Game.Do("tap Form/Viewport/Window/Content/Options/Affirmative");
                Game.Do("wait 8");
            }
            finally { Environment.SetEnvironmentVariable("TRIANGLE_DEVICE_ID", null); }
            Assert.NotEqual(oldId, PlayerPrefs.GetString("UniqueID"));
            Assert.Equal("Alice", (string)Profile()["username"]);
            Assert.Contains("Title/Hitbox", Game.Do("show"));
            Assert.True((bool)Profile(oldId, oldToken)["disabled"]);
            Game.Do("tap Title/Hitbox");   // straight in: no migration, no name prompt
            Game.Do("wait 5");
            Assert.DoesNotContain("InputBox", Game.Do("show"));
            Assert.Contains("StatusBar/TrianglePoint/Value  \"250\"", Game.Do("show"));
            Assert.Equal(3, (int)Profile()["traits"][0]["level"]);

            // Resuming the old device's saved prefs meets its disabled record; confirming
            // registers a fresh account with a new id, a record that is not disabled, and trait
            // level 0.
            show = Game.Resume(oldDevice);
            Assert.Contains(Box + "Header/Subject  \"Account Disabled\"", show);
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 5");
            Assert.NotEqual(oldId, PlayerPrefs.GetString("UniqueID"));
            Assert.False((bool)Profile()["disabled"]);
            Assert.DoesNotContain("Title/Hitbox", Game.Do("show"));
            Game.Do("tap Enhance/Traits");
            Game.Do("wait 1");
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 0/20\"", Game.Do("show"));
        }

        [Fact]
        public void ClearTokenForgetsTheAccountAndQuits()
        {
            ToHub();
            // Restarts on the same saved prefs, so the title has a stored token to clear.
            Game.Start(Prefs());
            Game.Do("wait 8");
            Game.Do("tap Title/ClearToken");
            Game.Do("wait 1");
            Assert.Contains(Box + "Header/Subject  \"Authentication - Token\"", Game.Do("show"));
            Game.Do("tap " + Box + "Options/Affirmative");
            Assert.True(Engine.QuitRequested);
            // Each key is passed as the assert's message, so a failure names the key still
            // present.
            foreach (var key in new[] { "UniqueID", "Token", "IsDataMigrated", "IsRenamed" })
                Assert.False(PlayerPrefs.HasKey(key), key);
        }

        [Fact]
        public void BankSyncsBothWaysAndACrystalRefillsStamina()
        {
            ToHub();
            // The server gets 700 points and one crystal before the game resumes, so the status
            // bar can only show them if the game pulled them on login.
            Server(PlayerPrefs.GetString("UniqueID") + "?token=" + PlayerPrefs.GetString("Token"), "{\"trianglePoint\":700,\"crystal\":1}");
            var show = Game.Resume(WithStamina(Prefs(), 2, 0));
            Assert.Contains("StatusBar/TrianglePoint/Value  \"700\"", show);
            Assert.Contains("StatusBar/Crystal/Value  \"1\"", show);
            Assert.Contains("StatusBar/Stamina/Value  \"2\"", show);
            // Stamina was updated just now, so the recovery countdown reads a few seconds under
            // ten minutes, e.g. "09:59".
            Assert.Contains("StatusBar/Stamina/RecoveryTime  \"09:5", show);

            Game.Do("tap StatusBar/Stamina");
            Game.Do("wait 1");
            Assert.Contains(Box + "Header/Subject  \"Refill Stamina\"", Game.Do("show"));
            Game.Do("tap " + Box + "Options/Affirmative");
            Game.Do("wait 3");
            // The refill spends the crystal on the server (1 to 0) and leaves the points at 700.
            Assert.Equal(0, (int)Profile()["crystal"]);
            Assert.Equal(700, (int)Profile()["trianglePoint"]);
            show = Game.Do("show");
            Assert.Contains("StatusBar/Crystal/Value  \"0\"", show);
            Assert.Contains("StatusBar/Stamina/Value  \"5\"", show);
            Assert.Contains("StatusBar/Stamina/RecoveryTime  \"--:--\"", show);
            Assert.Contains("\"stamina\":5", PlayerPrefs.GetString("PII"));
        }

        [Fact]
        public void NoStaminaAndNoCrystalsLeadToPremium()
        {
            ToHub();
            Game.Resume(WithStamina(Prefs(), 0, 0));
            Game.Do("tap GameMode/TimeAttack");
            Game.Do("wait 1");
            Game.Do("tap TimeAttack/Options/Singleplayer");
            Game.Do("wait 1");
            // Four popups in turn, each confirmed: out of stamina, refill offer, not enough
            // crystals, get crystals; the last leads to the premium page.
            foreach (var subject in new[] { "Out of Stamina", "Refill Stamina", "Not Enough Crystals", "Get Crystals" })
            {
                Assert.Contains(Box + "Header/Subject  \"" + subject + "\"", Game.Do("show"));
                Game.Do("tap " + Box + "Options/Affirmative");
                Game.Do("wait 1");
            }
            Game.Do("wait 5");
            Assert.Contains("Home/Premium/Back", Game.Do("show"));
            Assert.False(PlayerPrefs.HasKey("AutoRedirect"));
        }

        [Fact]
        public void StaminaRecoversOnePerTenMinutesAndAGameSpendsOne()
        {
            ToHub();
            // Saved stamina 1, last updated 1300 s ago: one per 600 s gives 1 + 2 = 3 shown.
            var show = Game.Resume(WithStamina(Prefs(), 1, 1300));
            Assert.Contains("StatusBar/Stamina/Value  \"3\"", show);
            Assert.Contains("StatusBar/Stamina/MaxValue  \"5\"", show);
            Game.Do("tap GameMode/TimeAttack");
            Game.Do("wait 1");
            Game.Do("tap TimeAttack/Options/Singleplayer");
            // Starting a game spends one, 3 to 2; the trailing comma keeps "stamina":2 from
            // matching a longer number.
            Assert.Contains("\"stamina\":2,", PlayerPrefs.GetString("PII"));

            // The prefs were saved under the default culture and are read back under th-TH, whose
            // date text differs; the stamina must still come out as 2.
            Assert.Contains("StatusBar/Stamina/Value  \"2\"", Game.InCulture("th-TH", () => Game.Resume(Prefs())));

            // 4 plus 7200 / 600 = 12 recovered would pass the maximum of 5, so it stops at 5 and
            // the countdown shows "--:--".
            show = Game.Resume(WithStamina(Prefs(), 4, 7200));
            Assert.Contains("StatusBar/Stamina/Value  \"5\"", show);
            Assert.Contains("StatusBar/Stamina/RecoveryTime  \"--:--\"", show);
        }
    }
}
