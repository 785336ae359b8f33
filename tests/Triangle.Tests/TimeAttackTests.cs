/*
 * Drives Time Attack end to end through the player host's text commands (tap, drag, wait, show),
 * and asserts on the printed scene lines, the live arena, the bank, the preferences and the server
 * profile. The helpers build on one another: ToTimeAttack reaches the mode page and Play starts a
 * round. Triangle picks three dots a finger could link, and Drag replays that stroke at screen
 * coordinates. Victims and Points predict what a link swallows and scores. Every test re-enters
 * the hub through Game.ToHub but shares the static Arena and PlayerPrefs. Draw takes a result-box
 * path so it can check a result box other than Time Attack's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using B2Engine;
using Oblarel.Triangle;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Gameplay.Dynamic;
using Oblarel.Triangle.Gameplay.UI;
using Booster = Oblarel.Triangle.Models.Booster;

namespace Triangle.Tests
{
    // Time Attack through the player host: the hub, the board, linking, boosters, time's up, the result box, the lucky draw;
    // then the rules they rest on (scoring, eligibility of a link, swallowing, booster effects, settlement).
    public class TimeAttackTests
    {
        /// <summary>
        /// Path prefixes as `show` prints them; Clock ends with the two-space gap and opening
        /// quote, so the seconds follow at once and Left can split on the quote.
        /// </summary>
        const string Popup = "PopupBox/Viewport/Window/Content/";
        const string Result = "TimeResultBox/Window/Content/";
        const string Clock = "timerBox(Clone)/Time  \"";

        /// <summary>
        /// The `as` cast yields null unless the running arena is a TimeArena, so every helper that
        /// reads Arena only works after Play.
        /// </summary>
        static TimeArena Arena => Program.Arena as TimeArena;

        // A new player in the hub (notices and the tutorial offer closed) with these boosters, on the Time Attack page.
        static void ToTimeAttack(params Booster.Type[] boosters)
        {
            Game.ToHub();
            Game.Do("tap NoticeBoard/Viewport/Primary/Content/Options/Affirmative");
            Game.Do("tap " + Popup + "Options/Negative");
            // Boosters are filled before the mode page opens, so a game started afterwards has
            // them in its toolbar.
            foreach (var b in boosters)
                Toolbox.Fill(b);
            Game.Do("tap GameMode/TimeAttack");
            Game.Do("wait 1");
        }

        // ... then a game started: the board filled and the ready box gone.
        static void Play(params Booster.Type[] boosters)
        {
            ToTimeAttack(boosters);
            Game.Do("tap TimeAttack/Options/Singleplayer");
            // Five seconds cover the ready box: the first test sees it still up at 3.5 s with the
            // infobar disabled, and playing only a second later.
            Game.Do("wait 5");
        }

        static string Tap(string path, float wait = 1)
        {
            Assert.Equal("", Game.Do("tap " + path));
            Game.Do("wait " + wait);
            // Returns the scene dump taken after the wait, so callers assert on the state the tap
            // led to.
            return Game.Do("show");
        }

        // The seconds left on the infobar's clock.
        static int Left() => int.Parse(Game.Do("show").Split('\n').First(l => l.Contains(Clock)).Split('"')[1]);

        /// <summary>
        /// FindAll builds a new list on each read, so a list kept across a drag still holds dots
        /// that have since left the Alive state.
        /// </summary>
        static List<Dot> Alive => Arena.dots.FindAll(d => d.state == Dot.State.Alive);

        // A finger dragged across the dots, at their screen positions (those `show` prints).
        static void Drag(params Dot[] path)
        {
            Game.Do("drag " + string.Join(" ", path.Select(d =>
            {
                // Viewport coordinates run 0 to 1; scaling by the screen size and truncating gives
                // pixels, e.g. (0.5, 0.25) on 1080x1920 becomes "540,480".
                var p = Camera.main.WorldToViewportPoint(d.transform.position);
                return (int)(p.x * Screen.width) + "," + (int)(p.y * Screen.height);
            })));
        }

        // No other dot on the board lies near the stroke from a to b.
        static bool Clear(Dot a, Dot b)
        {
            Vector2 u = a.transform.position, v = b.transform.position;
            return Arena.dots.All(d =>
            {
                // Corners and reusable dots never block a stroke.
                if (d == a || d == b || d.IsReusable) return true;
                Vector2 p = d.transform.position;
                // t is the projection of p onto the segment u-v, clamped to 0..1 so the nearest
                // point stays between the two dots; e.g. u=(0,0), v=(4,0), p=(2,0.2) gives t=0.5
                // and nearest point (2,0).
                float t = Mathf.Clamp01(Vector2.Dot(p - u, v - u) / Vector2.Dot(v - u, v - u));
                // Strictly more than 0.3 world units away, so the example above (distance 0.2)
                // blocks the stroke.
                return (u + (v - u) * t - p).magnitude > 0.3f;
            });
        }

        // Three linkable dots of one colour (Wild joins any) whose strokes pass no other dot, and as wanted.
        static Dot[] Triangle(Func<Dot[], bool> wanted = null)
        {
            var alive = Alive.FindAll(d => d.IsLinkable);
            foreach (var a in alive) foreach (var b in alive) foreach (var c in alive)
            {
                var t = new[] { a, b, c };
                // Wild codes are dropped before counting colours, so any mix of Wilds with one
                // colour passes; only strokes a-b and b-c are checked, the two a drag draws.
                if (t.Distinct().Count() == 3 && t.Where(d => d.code != Dot.Code.Wild).Select(d => d.code).Distinct().Count() <= 1
                    && Clear(a, b) && Clear(b, c) && (wanted == null || wanted(t)))
                    return t;
            }
            // Candidates are tried in board order and the first match wins; null when no triple
            // qualifies.
            return null;
        }

        static bool Inside(Dot[] t, Dot d)
        {
            Vector2 a = t[0].transform.position, b = t[1].transform.position, c = t[2].transform.position, p = d.transform.position;
            // Each value is the cross product of an edge with the vector to p; e.g. a=(0,0),
            // b=(4,0), c=(0,4), p=(1,1) gives x=4, y=8, z=4.
            float x = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x), y = (c.x - b.x) * (p.y - b.y) - (c.y - b.y) * (p.x - b.x),
                z = (a.x - c.x) * (p.y - c.y) - (a.y - c.y) * (p.x - c.x);
            // All three signs equal means strictly inside whatever the corners' winding; a dot on
            // an edge gives zero and counts as outside.
            return x > 0 && y > 0 && z > 0 || x < 0 && y < 0 && z < 0;
        }

        /// <summary>
        /// Must be taken before the drag, while the swallowed dots are still alive.
        /// </summary>
        static List<Dot> Victims(Dot[] t) => Alive.FindAll(d => !t.Contains(d) && Inside(t, d));

        // What the triangle and each dot it swallows score: 100 x (1 + area%^2/1000) x (1 + combo) x 2^bonus.
        static int Points(Dot[] t)
        {
            // The area is taken as a share of 48 and then as a percentage; e.g. an area of 12
            // gives pct 25.
            float pct = Geometry.CalculateTriangleArea(t[0].transform.position, t[1].transform.position, t[2].transform.position) / 48f * 100f;
            // Continuing: 1 + 625/1000 = 1.625, so 162 with no combo or bonus and 325 with combo
            // 1; combo and bonus are read now, so call this before dragging.
            return Mathf.FloorToInt(100f * (1f + Mathf.Pow(pct, 2f) / 1000f) * (1f + Arena.Combo.count) * Mathf.Pow(2f, Arena.Bonus.count));
        }

        static JsonNode Profile()
        {
            // The server base comes from the environment; the device id and token are the ones
            // stored in PlayerPrefs.
            var url = Environment.GetEnvironmentVariable("TRIANGLE_SERVER") + "/api/devices/" + PlayerPrefs.GetString("UniqueID") + "?token=" + PlayerPrefs.GetString("Token");
            // Blocks on the request, so the test waits for the server's current profile.
            return JsonNode.Parse(new HttpClient().GetStringAsync(url).Result);
        }

        [Fact]
        public void SingleplayerTakesStaminaShowsTheReadyBoxThenTheFilledBoard()
        {
            ToTimeAttack();
            // With no stamina the game does not start and an Out of Stamina popup opens instead.
            PII.Stamina = 0;
            Assert.Contains(Popup + "Header/Subject  \"Out of Stamina\"", Tap("TimeAttack/Options/Singleplayer"));
            Tap(Popup + "Options/Affirmative");

            // One play costs one stamina, 5 leaving 4.
            PII.Stamina = 5;
            Assert.Contains("ReadyBox/Noumenon  \"Ready\"", Tap("TimeAttack/Options/Singleplayer", 3.5f));
            Assert.Equal(4, PII.Stamina);
            var show = Game.Do("show");
            Assert.Contains("TimeView/Infobar/Hitbox  [button, disabled]", show);
            // A new board holds 28 regular dots, counted by their position marker.
            Assert.Equal(28, show.Split('\n').Count(l => l.StartsWith("Program/TimeArena/Dot [Regular_") && l.Contains("  @ ")));

            Game.Do("wait 1");
            // One second after the ready box the infobar's hitbox is enabled and the round is
            // playing.
            Assert.Contains("TimeView/Infobar/Hitbox  [button]", Game.Do("show"));
            Assert.True(Arena.IsPlaying);
        }

        [Fact]
        public void DraggingLinksTrianglesAWrongLinkIsReleasedAndBoostersWork()
        {
            Play(Booster.Type.Sandglass, Booster.Type.Killer, Booster.Type.Wild);
            // A first link raises the combo to 1 and the board refills back to 28 regular dots.
            Drag(Triangle());
            Game.Do("wait 1");
            var show = Game.Do("show");
            Assert.DoesNotContain("scoreboard(Clone)/Score  \"0\"", show);
            Assert.Contains("ComboBox/Content/Counter  \"1\"", show);
            Assert.Equal(28, Alive.Count(d => d.IsRegular));

            int score = Arena.score;
            var a = Alive[0];
            // Two dots of different colours and a clear stroke: the link is released, scoring
            // nothing and leaving no dot Linked.
            Drag(a, Alive.Where(d => d.code != a.code && Clear(a, d)).First());
            Assert.Equal(score, Arena.score);
            Assert.DoesNotContain(Arena.dots, d => d.state == Dot.State.Linked);

            int left = Left();
            // Read 0.1 s after the tap, before the clock ticks down, so the sandglass's ten extra
            // seconds show exactly.
            Assert.Contains(Clock + (left + 10) + "\"", Tap("BoosterBox [Sandglass]/Hitbox", 0.1f));
            Game.Do("wait 5");
            // Killer and Wild are used the same way: tap the box, then drag over a single regular
            // dot, which turns into that code.
            foreach (var (type, code) in new[] { ("Killer", Dot.Code.Killer), ("Wild", Dot.Code.Wild) })
            {
                Tap("BoosterBox [" + type + "]/Hitbox", 0.1f);
                var target = Alive.First(d => d.IsRegular);
                Drag(target);
                Game.Do("wait 1");
                Assert.Contains("Program/TimeArena/Dot [" + code + "]", Game.Do("show"));
                Game.Do("wait 5");
            }
            // After one use, with one owned, the Wild box is disabled.
            Assert.Contains("BoosterBox [Wild]/Hitbox  [button, disabled]", Game.Do("show"));
        }

        [Fact]
        public void TimesUpSettlesIntoTheResultBoxThenRetryPauseResumeAndQuit()
        {
            Play();
            Drag(Triangle());
            // One triangle, then enough waiting for the clock to run out.
            Game.Do("wait 58.5");
            Assert.Contains("PauseBox/Noumenon  \"Time's Up\"", Game.Do("show"));
            Game.Do("wait 5");
            var show = Game.Do("show");
            // Settlement: half a point per triangle plus one per 200 score, floored; e.g. 1
            // triangle and score 300 give 0.5 + 1.5 = 2.
            int score = Arena.score, points = Mathf.FloorToInt(Arena.numOfTriangles / 2f + score / 200f);
            Assert.Contains(Result + "Body/Rewards/Score  \"" + score + "\"", show);
            Assert.Contains(Result + "Body/Rewards/TrianglePoint/Amount  \"" + points + "\"", show);
            Assert.Contains(Result + "Body/BestScore/Value  \"" + score + "\"", show);
            var profile = Profile();
            Assert.Equal(score, (int)profile["point"]);
            Assert.Equal(points, (int)profile["trianglePoint"]);

            // Retry starts a new round and takes another stamina, two games leaving 3.
            Assert.Contains("ReadyBox", Tap(Result + "Footer/Retry", 5));
            Assert.Equal(3, PII.Stamina);
            Game.Do("wait 1.5");
            Assert.Contains("TimePauseBox/Window/Content/Body/BestScore/Value  \"" + score + "\"", Tap("Infobar/Hitbox"));
            int left = Left();
            Game.Do("wait 3");
            // Pausing stops the clock.
            Assert.Equal(left, Left());
            Tap("TimePauseBox/Window/Content/Footer/Resume", 2);
            Assert.True(Left() < left);
            Tap("Infobar/Hitbox");
            // Quit returns to the Time Attack page.
            Assert.Contains("Titlebar/Subject  \"Time Attack\"", Tap("TimePauseBox/Window/Content/Footer/Quit", 2));
        }

        // A lucky draw from the (Time Attack or given) result box: the portrait tapped, the prize announced and applied, then a new result box.
        internal static string Draw(string result = Result)
        {
            // Kept so trianglePoint and the settlement inputs are read from the arena the result
            // box belongs to.
            var arena = Program.Arena;
            Assert.Contains("LuckyDraw/Portrait  [button]", Tap(Popup + "Options/Affirmative", 2));
            Assert.Contains(Popup + "Header/Subject  \"Congratulations!\"", Tap("LuckyDraw/Portrait", 8));
            var show = Tap(Popup + "Options/Affirmative", 5);
            // The host stores the drawn prize in PlayerPrefs, so the test reads what was actually
            // drawn.
            var prize = (Prize)PlayerPrefs.GetInt("LuckyDraw.Prize");
            // Prizes up to TP_x4 multiply the settlement by (int)prize + 2; e.g. value 1 gives x3,
            // so 2 triangles and score 400 give (1 + 2) x 3 = 9. The rest map to a booster type by
            // their offset from Booster_Sandglass.
            if (prize <= Prize.TP_x4)
                Assert.Equal(Mathf.FloorToInt((arena.numOfTriangles / 2f + arena.score / 200f) * ((int)prize + 2)), arena.trianglePoint);
            else
                Assert.True(Toolbox.Exists((Booster.Type)(prize - Prize.Booster_Sandglass)));
            // The draw consumes any pending settlement multiplier.
            Assert.False(PlayerPrefs.HasKey("LuckyDraw.Bonus"));
            Assert.Contains(result + "Body/Rewards/TrianglePoint/Amount  \"" + arena.trianglePoint + "\"", show);
            return show;
        }

        [Fact]
        public void LuckyDrawIsFreeAfterTheAdOnceInTenMinutesElseForACrystal()
        {
            Play();
            Drag(Triangle());
            // Covers time running out and the result box appearing.
            Game.Do("wait 65");
            Assert.Contains("LookAround/LuckyDraw/Free  [image]", Game.Do("show"));
            Assert.Contains(Popup + "Header/Subject  \"Free Lucky Draw\"", Tap("LookAround/LuckyDraw"));
            Assert.DoesNotContain("LuckyDraw/Free", Draw());
            // The free draw stores when it was taken; the Free badge is gone from the next result
            // box.
            Assert.True(PlayerPrefs.HasKey("LuckyDraw.Free.DateTime"));

            // Run under the th-TH culture, a paid offer still reads "Lucky Draw".
            Assert.Contains(Popup + "Header/Subject  \"Lucky Draw\"", Game.InCulture("th-TH", () => Tap("LookAround/LuckyDraw")));
            Assert.Contains(Popup + "Header/Subject  \"Not Enough Crystals\"", Tap(Popup + "Options/Affirmative"));
            Assert.Contains(Popup + "Header/Subject  \"Get Crystals\"", Tap(Popup + "Options/Affirmative"));
            Tap(Popup + "Options/Negative");
            // One crystal, the price of one draw, which leaves both the bank and the server
            // profile at zero.
            Bank.Deposit(Currency.Crystal, 1);
            Tap("LookAround/LuckyDraw");
            Draw();
            Assert.Equal(0, Bank.GetBalance(Currency.Crystal));
            Assert.Equal(0, (int)Profile()["crystal"]);
            Assert.Contains("Titlebar/Subject", Tap(Result + "Footer/Quit", 3));
        }

        [Fact]
        public void WithRecordingOnTheGameEndsInTheResultBoxAndTheHubsGiftStillPays()
        {
            ToTimeAttack();
            Tap("TimeAttack/Back");
            // Turns the recorder on before the game is started again.
            Game.Do("tap Dashboard/Recorder");
            Tap("GameMode/TimeAttack");
            Game.Do("tap TimeAttack/Options/Singleplayer");
            // No link is made, so this round settles nothing.
            Game.Do("wait 70");
            var show = Game.Do("show");
            Assert.Contains(Result + "Body/WatchReplay  [button]", show);
            Assert.Contains(Result + "Body/WatchReplay/Thumbnail/Content/Image  [image]", show);   // the replay's thumbnail
            Tap(Result + "Footer/Quit", 3);
            Tap("Dashboard/Gift");
            show = Tap(Popup + "Options/Affirmative", 2);
            Assert.Contains(Popup + "Header/Subject  \"Gift Received\"", show);
            // With zero triangles and zero score the settlement adds nothing, so the 250 shown
            // comes from the gift.
            Assert.Contains("StatusBar/TrianglePoint/Value  \"250\"", show);
        }

        [Fact]
        public void ABoosterUsedInAGameIsGoneAfterARestart()
        {
            Play(Booster.Type.Sandglass);
            // Uploads the filled booster so the server holds it as owned before it is used.
            Toolbox.Sync(Oblarel.Triangle.Net.SyncDirection.UploadOnly);   // owned and saved, as bought
            Tap("BoosterBox [Sandglass]/Hitbox", 0.1f);
            Tap("Infobar/Hitbox");
            Tap("TimePauseBox/Window/Content/Footer/Quit", 2);
            // Restarts the host from the saved preferences file; the Enhance page then shows the
            // booster as not owned, so the use outlived the restart.
            Game.Resume(System.IO.File.ReadAllText(Environment.GetEnvironmentVariable("TRIANGLE_PREFS")));
            Assert.Contains("BoosterBox[Sandglass]/State  \"Not owned\"", Tap("Enhance/Boosters", 2));
        }

        [Fact]
        public void TrianglesScoreByAreaComboAndBonusAndSwallowWhatTheyEnclose()
        {
            Play();
            int expected = 0;
            // The triangle and each dot it swallows score alike; the swallowed dots and the corners go.
            void Link(Dot[] t)
            {
                // Victims and Points are taken before the drag, since the drag swallows those dots
                // and changes combo and bonus.
                var victims = Victims(t);
                // Each swallowed dot scores the same as the triangle, so two victims triple its
                // points.
                expected += Points(t) * (1 + victims.Count);
                Drag(t);
                Assert.Equal(expected, Arena.score);
                Assert.All(victims.Concat(t), d => Assert.NotEqual(Dot.State.Alive, d.state));
            }
            // At least one victim, all regular, so swallowing is exercised and no special dot
            // changes the score.
            Link(Triangle(t => Victims(t).Count > 0 && Victims(t).All(d => d.IsRegular)));
            Link(Triangle(t => Victims(t).All(d => d.IsRegular)));
            Assert.Equal(2, Arena.Combo.count);
            // The combo lapses after a few seconds without a link, and the board refills to at
            // least 28 dots.
            Game.Do("wait 3.5");
            Assert.Equal(0, Arena.Combo.count);
            Assert.True(Alive.Count >= 28);

            var bonus = Triangle(t => Victims(t).Count > 0 && Victims(t).All(d => d.IsRegular));
            // Turning one victim into a Bonus dot lets the next link swallow it.
            Arena.Interchange(Victims(bonus)[0], Dot.Code.Bonus);
            Game.Do("wait 1");
            // Swallowing the Bonus dot sets the bonus count to 1 and switches the customization
            // situation to Bonus.
            Link(bonus);
            Assert.Equal(1, Arena.Bonus.count);
            Assert.Equal(Situation.Bonus, Customization.Situation);
            // This link scores doubled, since Points includes 2^bonus.
            Link(Triangle(t => Victims(t).All(d => d.IsRegular)));
            // The bonus runs out after a few seconds.
            Game.Do("wait 6");
            Assert.Equal(0, Arena.Bonus.count);
        }

        [Fact]
        public void OnlyOneColourLinksWildJoinsAnyAndSpecialDotsAreNoCorners()
        {
            Play();
            var alive = Alive;
            // a and b share a colour, x has another; x becomes Wild below, so a-b-x only links
            // through the Wild.
            var (a, b, x) = (from p in alive from q in alive from r in alive
                             where p != q && p.code == q.code && r.code != p.code && Clear(p, q) && Clear(q, r) select (p, q, r)).First();
            // x turns Wild and k Killer: a Killer between two dots of a colour is no corner, a Wild is any colour's.
            var (c, k, d) = (from p in alive from q in alive from r in alive
                             where p != r && p.code == r.code && q.code != p.code && new[] { a, b, x }.All(o => o != q) && Clear(p, q) && Clear(q, r)
                             select (p, q, r)).First();
            // c and d share a colour with k of another between them, k apart from a, b and x; k
            // becomes Killer.
            Arena.Interchange(x, Dot.Code.Wild);
            Arena.Interchange(k, Dot.Code.Killer);
            Game.Do("wait 1");
            // The Killer and Wild dots are found again by code instead of reusing x and k.
            var killer = Alive.Single(o => o.code == Dot.Code.Killer);
            var wild = Alive.Single(o => o.code == Dot.Code.Wild);
            // A Killer between two dots of one colour is no corner: nothing scores and nothing is
            // left Linked.
            Drag(c, killer, d);
            Assert.Equal(0, Arena.score);
            Assert.DoesNotContain(Arena.dots, o => o.state == Dot.State.Linked);

            // The Wild completes a and b's colour, so the triangle scores and the Wild is used up.
            Drag(a, b, wild);
            Assert.True(Arena.score > 0);
            Assert.NotEqual(Dot.State.Alive, wild.state);
        }

        [Fact]
        public void BoostersCoolDownOnlyWhilePlayingAndAKillerBlowsUpItsMurderersColour()
        {
            Play(Booster.Type.Sandglass, Booster.Type.Killer, Booster.Type.Wild);
            // The toolbar's Find method, read on each call so every state check is current.
            Func<Booster.Type, BoosterBox> box = Arena.Toolbar.Find;
            Tap("BoosterBox [Sandglass]/Hitbox", 0.1f);
            Assert.False(Toolbox.Exists(Booster.Type.Sandglass));
            // Paused for six seconds, the Killer box is still cooling down, so cooldown does not
            // run during a pause.
            Tap("Infobar/Hitbox", 6);
            Assert.Equal(BoosterBox.State.Cooldown, box(Booster.Type.Killer).state);
            // After resuming, 5.5 s of play is enough for the Killer box to reach Standby.
            Tap("TimePauseBox/Window/Content/Footer/Resume", 5.5f);
            Assert.Equal(BoosterBox.State.Standby, box(Booster.Type.Killer).state);

            // Choosing a target slows the arena to a fifth of normal speed until a dot is picked.
            Tap("BoosterBox [Killer]/Hitbox", 0.1f);
            Assert.Equal(0.2f, Arena.timeScale);
            var t = Triangle(u => u.All(d => d.IsRegular) && Victims(u).Count > 0 && Victims(u).All(d => d.IsRegular));
            // The target is a regular victim of an all-regular triangle, so linking that triangle
            // later swallows the Killer.
            Drag(Victims(t)[0]);
            Game.Do("wait 1");
            Assert.False(Arena.IsScout);
            Assert.Equal(1f, Arena.timeScale);
            Assert.False(Toolbox.Exists(Booster.Type.Killer));
            Assert.Single(Alive, d => d.code == Dot.Code.Killer);
            // Taken before the link: every other dot of the corners' colour, which the swallowed
            // Killer blows up.
            var doomed = Alive.FindAll(d => d.code == t[0].code && !t.Contains(d));
            Drag(t);
            Assert.All(doomed, d => Assert.NotEqual(Dot.State.Alive, d.state));

            Game.Do("wait 5");
            // Without a picked dot, scouting ends within the eleven seconds; the Wild stays owned
            // and its box stays activated.
            Tap("BoosterBox [Wild]/Hitbox", 11);
            Assert.False(Arena.IsScout);
            Assert.True(Toolbox.Exists(Booster.Type.Wild));
            Assert.True(box(Booster.Type.Wild).IsActivated);
        }

        [Fact]
        public void SettlementPaysTrianglesAndScoreTimesTheLuckyDrawBonusAndKeepsTheBestScore()
        {
            Play();
            Drag(Triangle());
            Drag(Triangle());
            int score = Arena.score;
            PlayerPrefs.SetFloat("LuckyDraw.Bonus", 3f);
            Game.Do("wait 65");
            // Two triangles give 1, plus score/200, times the bonus of 3; e.g. score 500 gives (1
            // + 2.5) x 3 = 10.5, floored to 10.
            int points = Mathf.FloorToInt((1f + score / 200f) * 3f);
            Assert.Equal(points, Arena.trianglePoint);
            Assert.False(PlayerPrefs.HasKey("LuckyDraw.Bonus"));
            Assert.Equal(points, Bank.GetBalance(Currency.TrianglePoint));

            // The second round links nothing, so its score is 0 and it adds no triangle points.
            Tap(Result + "Footer/Retry", 6);
            Game.Do("wait 64");
            var show = Game.Do("show");
            Assert.Contains(Result + "Body/Rewards/Score  \"0\"", show);
            // The lower score does not replace the best score locally or on the server, and the
            // server's triangle points stay at the first game's.
            Assert.Contains(Result + "Body/BestScore/Value  \"" + score + "\"", show);
            Assert.Equal(score, Preferences.Instance.bestScore);
            Assert.Equal(score, (int)Profile()["point"]);
            Assert.Equal(points, (int)Profile()["trianglePoint"]);
        }
    }
}
