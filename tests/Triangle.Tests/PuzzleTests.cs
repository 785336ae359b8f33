/*
 * Drives the game through text commands (tap, drag, wait, show) to test Puzzle Mania levels, the
 * tutorial lesson, boosters, rewards and recording. Level goes to the hub, declines the first
 * popup and opens a level of the chosen difficulty. Link turns board points into screen pixels
 * through the main camera and drags a finger through them, and each drag is one step. Steps and
 * Count read the text that `show` prints, and the asserts check that text together with the stores
 * (History, PII, Bank) and the arena object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Oblarel.Triangle;
using Oblarel.Triangle.Gameplay;
using Oblarel.Triangle.Models;
using Xunit;

namespace Triangle.Tests
{
    public class PuzzleTests
    {
        /// <summary>
        /// Path prefix of the hub's first popup, joined to an option name such as Options/Negative.
        /// </summary>
        const string Popup = "PopupBox/Viewport/Window/Content/";
        /// <summary>
        /// Path prefix of the result box that appears once a level ends, whether it was cleared or
        /// ran out of steps.
        /// </summary>
        const string Result = "PuzzleResultBox/Window/Content/";

        // Runs a command, lets the screen settle; what `show` prints then.
        static string Do(string command, int wait)
        {
            Game.Do(command);
            // The wait is a separate command so that what the first command started can play out
            // before the screen is read; with wait 0 the screen is read straight after it.
            Game.Do("wait " + wait);
            return Game.Do("show");
        }

        // A new player (the tutorial declined; recording on if asked) in the list of a Puzzle Mania difficulty, then in its first level.
        static string Level(string difficulty, string code, bool recording = false)
        {
            Game.ToHub();
            // Negative declines the tutorial offer, so the player goes straight to the game modes.
            Do("tap " + Popup + "Options/Negative", 1);
            // The recorder is switched on before a mode is chosen, so the later play is recorded.
            if (recording) Do("tap Dashboard/Recorder", 0);
            Do("tap GameMode/PuzzleMania", 2);
            Do("tap Options/" + difficulty, 2);
            // The level's opening screen is returned, and the tests read its step counter and dots
            // from it.
            return Do("tap LevelBox (" + code + ")", 4);
        }

        // A finger dragged through points of the board, given in the level designs' units.
        static void Link(params float[] xy)
        {
            var points = new List<string>();
            // xy holds x,y pairs, so its length must be even; with an odd length the last x would
            // read one past the array.
            for (var i = 0; i < xy.Length; i += 2)
            {
                // The viewport point is a fraction of the screen from 0 to 1; times the screen
                // size it gives pixels, so (0.25, 0.5) on 800x600 gives "200,300".
                var p = Camera.main.WorldToViewportPoint(new Vector3(xy[i], xy[i + 1], 0));
                // The invariant culture keeps the pixel format free of locale separators, which
                // would clash with the comma inside each "x,y"; "{0:0}" rounds to whole pixels.
                points.Add(string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", p.x * Screen.width, p.y * Screen.height));
            }
            // All the points go into a single drag, so one Link is one continuous stroke and one
            // step.
            Do("drag " + string.Join(" ", points), 1);
        }

        /// <summary>
        /// Takes the quoted text after the timer box's Time entry, which in Puzzle Mania is the
        /// number of steps left, so `Time  "5"` gives "5"; with no match the group is empty and ""
        /// comes back.
        /// </summary>
        static string Steps(string show) => Regex.Match(show, "timerBox\\(Clone\\)/Time  \"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// The text is escaped so that the brackets in "Dot [Regular_A]" match literally;
        /// non-overlapping occurrences are counted.
        /// </summary>
        static int Count(string show, string text) => Regex.Matches(show, Regex.Escape(text)).Count;

        // PUZZLE-N-000001: two triangles; PUZZLE-N-000002: the A triangle swallows the C dots.
        static void PlayN1() { Link(0.5f, 0.6f, 1.6f, 0.4f, 0.7f, 1.7f); Link(3.4f, 2.3f, 2.4f, 3.5f, 3.5f, 3.6f); }
        static void LinkN2C() => Link(1.5f, 1.3f, 2.6f, 1.6f, 2.1f, 2.6f);
        static void LinkN2A() => Link(0.4f, 0.5f, 3.6f, 0.4f, 3.9f, 1.9f, 2.2f, 3.5f);
        static void LinkN2B() => Link(0.4f, 2.5f, 0.6f, 3.6f, 1.4f, 3.4f);

        // A new player's first Puzzle Mania level cleared, then the second one opened by Next.
        static string ToN2()
        {
            Level("Normal", "PUZZLE-N-000001");
            PlayN1();
            // The wait gives the result box time to appear before its Next button is tapped.
            Do("wait 4", 0);
            return Do("tap Footer/Next", 4);
        }

        /// <summary>
        /// The first level opens with 5 steps and 3 A dots, and each later level entry or retry
        /// takes one stamina (4, then 3, then 2), which leaves too little for Expert at the end.
        /// </summary>
        [Fact]
        public void PuzzleLevelIsClearedWithStarsThenNextPauseRetryAndQuit()
        {
            var show = Level("Normal", "PUZZLE-N-000001");
            Assert.Equal("5", Steps(show));
            Assert.Equal(3, Count(show, "Dot [Regular_A]"));
            Assert.Equal(4, PII.Stamina);

            PlayN1();
            show = Do("wait 4", 0);
            // Two links clear the first level, so the score reads two steps and the third star is
            // on.
            Assert.Contains(Result + "Body/Rewards/Score  \"2 steps\"", show);
            Assert.Contains(Result + "Body/Stars/Star3  [toggle on]", show);
            // The record keeps the step count of the clear, and clearing it unlocks the next
            // level.
            Assert.Equal(2, (History.Find("PUZZLE-N-000001") as PuzzleRecord).Step);
            Assert.True(History.Find("PUZZLE-N-000002").IsUnlocked);

            show = Do("tap Footer/Next", 4);
            Assert.Equal(3, Count(show, "Dot [Regular_C]"));
            Assert.Equal(3, PII.Stamina);

            // Tapping the infobar pauses the level; the pause box shows 0 steps because nothing
            // has been linked in level 2 yet.
            Assert.Contains("PuzzlePauseBox/Window/Content/Body/Score  \"0 <size=72>steps</size>\"", Do("tap Infobar/Hitbox", 1));
            Do("tap Footer/Resume", 1);
            LinkN2C();
            // The screen is read without a wait, right after the link; one link takes the counter
            // from 5 to 4.
            Assert.Equal("4", Steps(Game.Do("show")));
            Do("tap Infobar/Hitbox", 1);
            // Retry restores the level: 5 steps and the 3 C dots again, at the cost of one more
            // stamina.
            show = Do("tap Footer/Retry", 4);
            Assert.Equal("5", Steps(show));
            Assert.Equal(3, Count(show, "Dot [Regular_C]"));
            Assert.Equal(2, PII.Stamina);

            Do("tap Infobar/Hitbox", 1);
            // Quit leads to the Normal level list, where level 1's best record (2 steps, three
            // stars) is shown.
            show = Do("tap Footer/Quit", 3);
            Assert.Contains("LevelBox (PUZZLE-N-000002)/Name  \"Normal 02\"", show);
            Assert.Contains("BestRecord/Steps/Value  \"2\"", show);
            Assert.Contains("BestRecord/Stars/Star3  [toggle on]", show);

            // Expert costs three.
            Do("tap LevelSelection/Back", 2);
            Do("tap Options/Expert", 2);
            show = Do("tap LevelBox (PUZZLE-E-000001)", 2);
            // With 2 stamina left the Expert level refuses to open, and no puzzle arena appears.
            Assert.Contains("Out of Stamina", show);
            Assert.DoesNotContain("PuzzleArena", show);
        }

        [Fact]
        public void RunningOutOfStepsEndsWithoutStarsOrRecord()
        {
            ToN2();
            (Program.Arena as PuzzleArena).stepLimit = 2;   // no level has the dots to run past MinStep + 3
            LinkN2C();
            LinkN2A();
            var show = Do("wait 2", 0);
            // The score still counts two steps, but no star is lit, no best score is kept and Next
            // is disabled.
            Assert.Contains(Result + "Body/Rewards/Score  \"2 steps\"", show);
            Assert.Contains(Result + "Body/Stars/Star1  [toggle off]", show);
            Assert.Contains(Result + "Body/BestScore/Value  \"-\"", show);
            Assert.Contains(Result + "Footer/Next  [button, disabled]", show);
            Assert.Equal(3, Count(show, "Dot [Regular_B]"));
            // A level that ran out of steps is not completed, so level 3 stays locked.
            Assert.False((History.Find("PUZZLE-N-000002") as PuzzleRecord).IsCompleted);
            Assert.False(History.Find("PUZZLE-N-000003").IsUnlocked);
        }

        [Fact]
        public void TutorialLessonTalksStepByStepThenPlaysBackToTheHub()
        {
            Game.ToHub();
            // Affirmative accepts the tutorial, and the lesson list opens.
            var show = Do("tap " + Popup + "Options/Affirmative", 3);
            Assert.Contains("Lessons/Viewport/Content/Lesson01/Text  \"Link a Triangle\"", show);

            show = Do("tap Lessons/Viewport/Content/Lesson01", 4);
            // The lesson has no step limit, and its counter shows "--".
            Assert.Equal("--", Steps(show));
            Assert.Contains("DialogBox/BubbleBox/Viewport/Window/Content/Message  \"" + Localization.Get("Tutorial_01.Step_01") + "\"", show);
            // The pause button stays disabled while the tutor is talking; each tap on the dialog
            // moves on to the next line.
            Assert.Contains("Infobar/Hitbox  [button, disabled]", show);
            Assert.Contains(Localization.Get("Tutorial_01.Step_02"), Do("tap DialogBox/Hitbox", 1));
            Assert.Contains(Localization.Get("Tutorial_01.Step_03"), Do("tap DialogBox/Hitbox", 1));
            // The last line: the tutor fades out over a second, so half a second later it is still seen.
            Do("tap DialogBox/Hitbox", 0);
            Game.Do("wait 0.5");
            // The last tap starts the tutor's one-second fade, and half a second in the alpha is
            // expected to lie between 0.2 and 0.6.
            Assert.InRange((Program.Arena as PuzzleArena).View.DialogBox.tutor.GetComponent<CanvasGroup>().alpha, 0.2f, 0.6f);
            // Once the fade is over, the infobar button is enabled again.
            Assert.Contains("Infobar/Hitbox  [button]", Do("wait 0.5", 0));

            // One triangle ends the lesson, and after the wait the game is back in the lesson
            // list, where Lesson02 is listed.
            Link(0.6f, 0.7f, 3.4f, 1.2f, 1.8f, 3.4f);
            show = Do("wait 4", 0);
            Assert.Contains("Program/Home/Tutorial/Lessons/Viewport/Content/Lesson02", show);
            Assert.DoesNotContain("TutorialArena", show);
            Assert.Equal(1, (History.Find("TUTORIAL-000001") as PuzzleRecord).Step);
            // The lesson took no stamina: a new player's 5 is still there.
            Assert.Equal(5, PII.Stamina);
        }

        [Fact]
        public void UndoExtraStepStarsAndTheBestStep()
        {
            ToN2();
            // Three steps, one over the minimum, without a booster: two stars.
            LinkN2C();
            LinkN2A();
            LinkN2B();
            var show = Do("wait 4", 0);
            Assert.Contains(Result + "Body/Stars/Star2  [toggle on]", show);
            Assert.Contains(Result + "Body/Stars/Star3  [toggle off]", show);
            Assert.Equal(3, (History.Find("PUZZLE-N-000002") as PuzzleRecord).Step);

            Do("tap Footer/Retry", 4);
            // The ExtraStep booster raises the limit from 5 to 6; Undo stays disabled because no
            // step has been made yet.
            Assert.Equal("6", Steps(Do("tap BoosterBox [ExtraStep]/Hitbox", 0)));
            Assert.Contains("BoosterBox [Undo]/Hitbox  [button, disabled]", Game.Do("show"));
            LinkN2C();
            show = Game.Do("show");
            Assert.Equal("5", Steps(show));
            // Linking C uses a step (6 to 5) and takes all three C dots off the board.
            Assert.Equal(0, Count(show, "Dot [Regular_C]"));
            show = Do("tap BoosterBox [Undo]/Hitbox", 1);
            // Undo gives the step back and restores the C dots, and after that Undo is disabled
            // again.
            Assert.Equal("6", Steps(show));
            Assert.Equal(3, Count(show, "Dot [Regular_C]"));
            Assert.Contains("BoosterBox [Undo]/Hitbox  [button, disabled]", show);

            // The A triangle swallows the C dots: two steps, three stars, the best record.
            LinkN2A();
            LinkN2B();
            show = Do("wait 4", 0);
            Assert.Contains(Result + "Body/Stars/Star3  [toggle on]", show);
            // The record falls from 3 to 2, so the lower step count is kept as the best.
            Assert.Equal(2, (History.Find("PUZZLE-N-000002") as PuzzleRecord).Step);
            Assert.True(History.Find("PUZZLE-N-000003").IsUnlocked);
        }

        [Fact]
        public void AClearedPuzzlePaysTrianglePointsByTheRuleAndItsLuckyDrawGivesAPrize()
        {
            Level("Normal", "PUZZLE-N-000001");
            PlayN1();
            // Two triangles, no score: 2 / 2 = 1.
            Assert.Contains(Result + "Body/Rewards/TrianglePoint/Amount  \"1\"", Do("wait 4", 0));
            // The bank holds the points paid for the clear.
            Assert.Equal(1, Bank.GetBalance(Currency.TrianglePoint));
            Do("tap LookAround/LuckyDraw", 1);
            // The lucky draw is played with the shared helper from TimeAttackTests, on the same
            // result box path.
            TimeAttackTests.Draw(Result);
            // Whatever the prize, the bank balance afterwards equals the triangle points the arena
            // reports.
            Assert.Equal(Program.Arena.trianglePoint, Bank.GetBalance(Currency.TrianglePoint));
        }

        [Fact]
        public void WithRecordingOnWatchReplayAndShareCallTheRecorder()
        {
            Level("Normal", "PUZZLE-N-000001", true);
            PlayN1();
            Do("wait 4", 0);
            // NewsTests.Log runs the two taps on the result box and returns the log lines they
            // produced, and the asserts look for the recorder calls in them.
            var log = NewsTests.Log("tap Body/WatchReplay", "tap Footer/Share");
            Assert.Contains("[Everyplay] PlayLastRecording", log);
            Assert.Contains("[Everyplay] ShowSharingModal", log);
        }
    }
}
