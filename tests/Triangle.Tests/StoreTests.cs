/*
 * Tests the local stores against a server at the TRIANGLE_SERVER address. Account, Level and
 * Scores read or write the player's data over HTTP, with the UniqueID and Token from PlayerPrefs,
 * so the player has to exist first. Hub creates the player and can seed the account; Restart then
 * starts the game again from the prefs file at TRIANGLE_PREFS, so that it loads what the server
 * holds. Tap and Open press buttons and wait, and Open also returns what `show` prints for the
 * asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Oblarel.Triangle;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Models;
using UnityEngine;
using Xunit;

namespace Triangle.Tests
{
    // The local stores (LevelDb, History, Toolbox, Achievements, Scorekeeper) and the screens on them: Trials, Traits,
    // Boosters, Puzzle Mania; against the server stand-in.
    public class StoreTests
    {
        /// <summary>
        /// Affirmative button of the popup that confirms a save, a purchase or a reward.
        /// </summary>
        const string Ok = "PopupBox/Viewport/Window/Content/Options/Affirmative";
        static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// The six trait boxes on the Traits screen, tapped in order to level each one once.
        /// </summary>
        static readonly string[] Traits = { "ExtraTime", "BonusDuration", "BonusChance", "KillerChance", "WildChance", "TrianglePointMultiplier" };

        static string Url(string path)
        {
            // For a path such as "/achievement" this builds
            // {server}/api/devices/{UniqueID}/achievement?token={Token}; an empty path addresses
            // the account itself.
            return string.Format("{0}/api/devices/{1}{2}?token={3}", Environment.GetEnvironmentVariable("TRIANGLE_SERVER"),
                PlayerPrefs.GetString("UniqueID"), path, PlayerPrefs.GetString("Token"));
        }

        // The player's account: a PUT of the given fields (as the game's Bank and Traits sync them), else a GET.
        static JsonNode Account(string json = null)
        {
            // A PUT when JSON is given, otherwise a GET; either way the response body is parsed,
            // and the call blocks until it arrives.
            var message = new HttpRequestMessage(json == null ? HttpMethod.Get : HttpMethod.Put, Url(""));
            if (json != null) message.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return JsonNode.Parse(Http.Send(message).Content.ReadAsStringAsync().Result);
        }

        static int Level(int type)
        {
            // Reads the level of the first trait with the given _type; First throws if the account
            // has no such trait.
            return (int)Account()["traits"].AsArray().First(t => (int)t["_type"] == type)["level"];
        }

        // The trial points kept on the server, as Scorekeeper uploads them.
        static void Scores(string json)
        {
            // The scores go up form-encoded as a JSON array of {_type, value} pairs under the
            // achievement_scores action.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "action", "achievement_scores" }, { "value", json } });
            Http.PostAsync(Url("/achievement"), form).Result.EnsureSuccessStatusCode();
        }

        // The game started again on its saved prefs (changed by edit), as far as the hub.
        static void Restart(Action<JsonNode> edit = null)
        {
            // The prefs file is read again on each restart; edit changes the parsed prefs before
            // they are handed to Game.Start, which lets tests seed History or trial statuses.
            var prefs = JsonNode.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")));
            edit?.Invoke(prefs);
            Game.Start(prefs.ToJsonString());
            // The title screen is reached after the wait, and tapping it leads to the hub.
            Game.Do("wait 8");
            Game.Do("tap Title/Hitbox");
            Game.Do("wait 5");
        }

        // A new player in the hub (tutorial declined); with an account given, that put on the server and logged in again.
        static void Hub(string account = null)
        {
            Game.ToHub();
            Game.Do("tap PopupBox/Viewport/Window/Content/Options/Negative");
            if (account == null) return;
            // The account can only be written once the new player has a UniqueID and Token; the
            // restart then lets the game load it.
            Account(account);
            Restart();
        }

        static void Tap(string path)
        {
            Game.Do("tap " + path);
            Game.Do("wait 1");
        }

        /// <summary>
        /// Like Tap, but with a longer wait, and it returns the screen for asserts.
        /// </summary>
        static string Open(string tap)
        {
            Game.Do("tap " + tap);
            Game.Do("wait 2");
            return Game.Do("show");
        }

        [Fact]
        public void TrialsListByModeAndAnAccomplishedOnePaysItsReward()
        {
            Hub();
            Scores("[{\"_type\":1,\"value\":1}]");   // Time_Prestige 1: "Prestige" (target 1) accomplished
            Restart();
            var show = Open("Dashboard/Trials");
            // One accomplished trial is shown as 20% overall and 20.0 % on the Time tab, with
            // nothing yet in Puzzle.
            Assert.Contains("Trials/Completion/Percentage  \"20%\"", show);
            Assert.Contains("Accordion (Time)/Tab/Completion/Percentage  \"20.0 %\"", show);
            Assert.Contains("Accordion (Puzzle)/Tab/Completion/Percentage  \"0.0 %\"", show);
            Assert.Contains("TrialBox (TIME-PRESTIGE-01)/Current  \"1\"", show);
            Assert.Contains("/Subject  \"Killer I\"", show);
            // Only the first Killer trial is listed, not the second.
            Assert.DoesNotContain("Killer II", show);

            Tap("TrialBox (TIME-PRESTIGE-01)");
            // Tapping the trial opens its reward popup, and confirming it pays 1000 TP to the
            // account and stores status 2 for the trial in Achievements.Statuses.
            show = Open("popupBox(Clone)/Viewport/Window/Content/Options/Affirmative");
            Assert.DoesNotContain("\"Prestige\"", show);
            Assert.Equal(1000, (int)Account()["trianglePoint"]);
            Assert.Contains("\"TIME-PRESTIGE-01\":2", PlayerPrefs.GetString("Achievements.Statuses"));
            show = Open("Trials/Filter");
            // The rewarded trial leaves the in-progress list and shows up under the Completed
            // filter.
            Assert.Contains("Filter/Label  \"Completed\"", show);
            Assert.Contains("/Subject  \"Prestige\"", show);

            Restart();
            Tap("Dashboard/Trials");
            Assert.Contains("/Subject  \"Prestige\"", Open("Trials/Filter"));
            // After a restart the reward is neither lost nor paid again: the balance is still
            // 1000.
            Assert.Equal(1000, Bank.GetBalance(Currency.TrianglePoint));
        }

        [Fact]
        public void TraitsLevelUpWithPointsSaveOnTheServerAndBackReverts()
        {
            Hub("{\"trianglePoint\":100}");
            Tap("Enhance/Traits");
            // The first tap buys level 1 for 1 TP and the second buys level 2 for 3 TP, which
            // leaves 100 - 1 - 3 = 96.
            Game.Do("tap TraitBox[ExtraTime]");
            var show = Open("TraitBox[ExtraTime]");
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 2/20\"", show);
            // Traced: L=0 gives floor(1 x 1.35) = 1, L=1 gives floor(2 x 1.8225) = 3, L=2 gives
            // floor(3 x 2.46) = 7.
            Assert.Contains("TraitBox[ExtraTime]/Cost/Amount  \"7\"", show);   // floor((L+1) 1.35^(L+1)): 1, 3, then 7
            Assert.Contains("Traits/TrianglePoint/Amount  \"96\"", show);
            // Save followed by Ok writes the level and the balance to the server.
            Tap("Traits/Save");
            Open(Ok);
            Assert.Equal(2, Level(0));
            Assert.Equal(96, (int)Account()["trianglePoint"]);

            Game.Do("tap TraitBox[WildChance]");
            // Back with an unsaved level throws that level away: WildChance stays at 0 and the 96
            // TP are kept.
            Tap("Traits/Back");
            Open(Ok);
            Assert.Equal(0, Preferences.Instance.GetTraitLevel(Trait.Type.WildChance));
            Assert.Equal(2, Preferences.Instance.GetTraitLevel(Trait.Type.ExtraTime));
            Assert.Equal(96, Bank.GetBalance(Currency.TrianglePoint));

            Restart();
            show = Open("Enhance/Traits");
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 2/20\"", show);
            Assert.Contains("TraitBox[WildChance]/Level  \"Level 0/20\"", show);
            Assert.Contains("Traits/TrianglePoint/Amount  \"96\"", show);
        }

        [Fact]
        public void EveryTraitAtItsCapOffersPrestige()
        {
            // Every trait a level below the cap of 20, and the TP for the last levels: 6 x floor(20 x 1.35^20) = 6 x 8085.
            Hub("{\"trianglePoint\":50000,\"traits\":" + Levels(19) + "}");
            Tap("Enhance/Traits");
            foreach (var trait in Traits)
                Game.Do("tap TraitBox[" + trait + "]");
            // 50000 - 6 x 8085 = 1490 TP left after every trait reaches 20.
            var show = Open("TraitBox[ExtraTime]");   // capped: no more levels, no more points
            Assert.Contains("TraitBox[ExtraTime]/Cost/Amount  \"MAX\"", show);
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 20/20\"", show);
            Assert.Contains("Traits/TrianglePoint/Amount  \"1490\"", show);

            Tap("Traits/Save");
            show = Open(Ok);
            // Saving with every trait capped brings up the Prestige offer, and the second Ok
            // accepts it.
            Assert.Contains("Header/Subject  \"Prestige\"", show);
            show = Open(Ok);
            // Prestige resets the levels and the TP to 0 and raises the cap from 20 to 25, records
            // prestige 1 and a Time_Prestige score of 1, and so accomplishes the prestige trial.
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 0/25\"", show);
            Assert.Contains("Traits/TrianglePoint/Amount  \"0\"", show);
            var account = Account();
            Assert.Equal(1, (int)account["prestige"]);
            Assert.Equal(0, (int)account["trianglePoint"]);
            Assert.Equal(0, Level(0));
            Assert.Contains(account["scores"].AsArray(), s => (int)s["_type"] == (int)Trial.Type.Time_Prestige && (int)s["value"] == 1);
            Assert.Equal(Trial.Status.Accomplished, Achievements.Find("TIME-PRESTIGE-01").Status);

            // Prestige 4 is the last: every trait at its cap of 40 offers no prestige, and the levels stay.
            Account("{\"prestige\":4,\"trianglePoint\":40000000,\"traits\":" + Levels(39) + "}");
            Restart();
            Tap("Enhance/Traits");
            foreach (var trait in Traits)
                Game.Do("tap TraitBox[" + trait + "]");
            Tap("Traits/Save");
            show = Open(Ok);
            // No prestige offer comes up here, and the traits stay at 40/40.
            Assert.DoesNotContain("\"Prestige\"", show);
            Assert.Contains("TraitBox[ExtraTime]/Level  \"Level 40/40\"", show);
        }

        // Every trait at the given level, as the server's traits.
        static string Levels(int level)
        {
            // Levels(19) gives seven entries, _type 0 to 6, each with level 19.
            return "[" + string.Join(",", Enumerable.Range(0, 7).Select(t => "{\"_type\":" + t + ",\"level\":" + level + "}")) + "]";
        }

        [Fact]
        public void BoostersBoughtWithPointsAreKeptOnSaveAndDroppedOnBack()
        {
            Hub("{\"trianglePoint\":400}");
            Tap("Enhance/Boosters");
            Game.Do("tap BoosterBox[Sandglass]");
            // Sandglass costs 200 (400 to 200); the second tap on an owned booster takes nothing.
            var show = Open("BoosterBox[Sandglass]");   // owned: not bought twice
            Assert.Contains("BoosterBox[Sandglass]/State  \"Owned\"", show);
            Assert.Contains("Boosters/TrianglePoint/Amount  \"200\"", show);
            Tap("Boosters/Save");
            Open(Ok);
            Assert.Equal(200, (int)Account()["trianglePoint"]);
            // The saved booster is kept in the Toolbox pref as type 0 with quantity 1.
            Assert.Equal("[{\"_type\":0,\"quantity\":1}]", PlayerPrefs.GetString("Toolbox"));

            Game.Do("tap BoosterBox[Wild]");
            // Wild costs 150, which leaves 50, too little for Killer at 100.
            show = Open("BoosterBox[Killer]");   // 100 TP, 50 left
            Assert.Contains("BoosterBox[Wild]/State  \"Owned\"", show);
            Assert.Contains("BoosterBox[Killer]/State  \"Not owned\"", show);
            // Back drops the unsaved Wild and gives its points back, but keeps the saved
            // Sandglass.
            Tap("Boosters/Back");
            Open(Ok);
            Assert.True(Toolbox.Exists(Booster.Type.Sandglass));
            Assert.False(Toolbox.Exists(Booster.Type.Wild));
            Assert.Equal(200, Bank.GetBalance(Currency.TrianglePoint));

            Restart();
            show = Open("Enhance/Boosters");
            Assert.Contains("BoosterBox[Sandglass]/State  \"Owned\"", show);
            Assert.Contains("BoosterBox[Wild]/State  \"Not owned\"", show);
            Assert.Contains("Boosters/TrianglePoint/Amount  \"200\"", show);
        }

        [Fact]
        public void PuzzleManiaOpensTheDifficultiesWithAnUnlockedLevel()
        {
            Hub();
            var show = Open("GameMode/PuzzleMania");
            foreach (var difficulty in new[] { "Normal", "Advance", "Expert" })
                Assert.Contains("PuzzleMania/Options/" + difficulty + "  [button]", show);
            show = Open("PuzzleMania/Options/Normal");
            Assert.Contains("LevelBox (PUZZLE-N-000001)/Name  \"Normal 01\"", show);
            // A new player has only level 1 of Normal unlocked.
            Assert.DoesNotContain("PUZZLE-N-000002", show);

            // History is seeded with Normal 02 unlocked and Advance 01 locked.
            Restart(prefs => prefs["History"] = "[{\"code\":\"PUZZLE-N-000002\",\"unlocked\":true,\"step\":-1},{\"code\":\"PUZZLE-A-000001\",\"unlocked\":false,\"step\":-1}]");
            show = Open("GameMode/PuzzleMania");
            // With Advance 01 locked, the Advance option is disabled while Expert stays enabled.
            Assert.Contains("PuzzleMania/Options/Advance  [button, disabled]", show);
            Assert.Contains("PuzzleMania/Options/Expert  [button]", show);
            show = Open("PuzzleMania/Options/Normal");
            Assert.Contains("LevelBox (PUZZLE-N-000001)/Name  \"Normal 01\"", show);
            Assert.Contains("LevelBox (PUZZLE-N-000002)/Name  \"Normal 02\"", show);
            Assert.DoesNotContain("PUZZLE-N-000003", show);
        }

        [Fact]
        public void TrialsAreAccomplishedByTheirPointsAndStayRewarded()
        {
            Hub();
            Scores("[{\"_type\":0,\"value\":10},{\"_type\":2,\"value\":9}]");   // Killer 10, Sandglass 9
            // TIME-WILD-01 is seeded as already rewarded (status 2).
            Restart(prefs => prefs["Achievements.Statuses"] = "{\"TIME-WILD-01\":2}");
            Assert.Equal(Trial.Status.Accomplished, Achievements.Find("TIME-KILLER-01").Status);
            Assert.Equal(Trial.Status.Enabled, Achievements.Find("TIME-KILLER-02").Status);
            Assert.Equal(Trial.Status.Enabled, Achievements.Find("TIME-SANDGLASS-01").Status);
            Assert.Equal(Trial.Status.Rewarded, Achievements.Find("TIME-WILD-01").Status);

            var show = Open("Dashboard/Trials");   // in progress: the accomplished, then the first enabled of each type
            Assert.Contains("Trials/Completion/Percentage  \"40%\"", show);
            foreach (var name in new[] { "Killer I", "Killer II", "Prestige", "Sandglass" })
                Assert.Contains("/Subject  \"" + name + "\"", show);
            Assert.DoesNotContain("\"Wild\"", show);
        }
    }
}
