/*
 * Drives whole game modes from a built scene through text commands, then checks the score text,
 * the UI panels, the balls and the hoops after each step. Start clears saved preferences and
 * builds the scene for a mode, a goal and an optional time. Do then feeds commands through
 * Play.Command. The helpers find the single active hoop and the single ball, so each lookup also
 * fails if the scene holds none or several. Restart reuses the current mode object instead of
 * building a new scene, so the tests can check what a mode resets on its own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game played through the host: its scene, its commands and the engine's frames.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Every UI lookup goes through the live UIManager instance, so these read whatever the
        /// current scene built.
        /// </summary>
        private static UIManager.References UI => UIManager.instance.references;
        /// <summary>
        /// The score as it is displayed, so the checks compare strings such as "14" rather than
        /// numbers.
        /// </summary>
        private static string Score => UI.scoreText.text;

        /// <summary>
        /// A null time leaves the timing to Scene.Build. UntimedAndFixedTimeChallenges passes -1
        /// and 5 here.
        /// </summary>
        private static void Start(string mode, int goal = 10, float? time = null)
        {
            // Cleared first so values saved by an earlier test cannot change this run.
            PlayerPrefs.DeleteAll();
            Scene.Build(mode, goal, time);
        }

        /// <summary>
        /// Each command must return null, and a non-null reply fails the test at that command.
        /// Where a refusal is expected, the tests call Play.Command directly and assert NotNull
        /// instead.
        /// </summary>
        private static void Do(params string[] commands)
        {
            foreach (string command in commands)
                Assert.Null(Play.Command(command));
        }

        /// <summary>
        /// The current hoop is the one whose net trigger is enabled. Single throws unless exactly
        /// one hoop has it enabled, so the lookup doubles as a check.
        /// </summary>
        private static Hoop CurrentHoop() => Object.FindObjectsOfType<Hoop>().Single(h => h.references.netTrigger.enabled);

        /// <summary>
        /// Samples the current hoop's height once per 0.1 s frame for 30 frames, three seconds in
        /// all. The hoop is looked up again on each frame.
        /// </summary>
        private static float[] PatrolHeights() => Enumerable.Range(0, 30).Select(_ => { Engine.Frame(0.1f); return CurrentHoop().transform.position.y; }).ToArray();

        /// <summary>
        /// Single also fails the test if a ball is left over or missing.
        /// </summary>
        private static Ball CurrentBall() => Object.FindObjectsOfType<Ball>().Single();

        /// <summary>The same mode initialised and started again, as a restart would.</summary>
        private static void Restart()
        {
            // InitMode then GameStart run in this order on the same object. The scene is not
            // rebuilt and preferences are not cleared, unlike Start.
            GameMode mode = GameManager.instance.CurrentMode;
            mode.InitMode();
            mode.GameStart();
        }

        private static void AssertEnd(string result)
        {
            Assert.True(UI.endPanel.activeSelf);
            Assert.Equal(result, UI.endText.text);
        }

        [Fact]
        public void NormalLike_SwishesChainPointsUntilTheEndScreen()
        {
            // The ready screen must show before the first tap. Two taps then begin play.
            Start("NormalLikeGameMode");
            Assert.Contains("TAP TO PLAY", Play.Screen());
            // Three swishes in a row bring the score to 14, show a chain of 3 and set the ball
            // burning.
            Do("tap", "tap", "swish", "swish", "swish");
            Assert.Equal("14", Score);
            Assert.Equal("PERFECT CHAIN 3", UI.chainPerfectText.text);
            Assert.True(CurrentBall().IsBurning);
            Do("swish");
            Assert.Equal("22", Score);
            // A rim shot still scores, from 22 to 23, but it puts the fire out.
            Do("rim");
            Assert.Equal("23", Score);
            Assert.False(CurrentBall().IsBurning);
            Do("swish");
            Assert.Equal("25", Score);
            // Waiting out the timer and letting the ball land opens the continue offer. Declining
            // it ends the run, and 25 points beat the goal of 10.
            Do("wait 11", "ground", "click no-thanks");
            AssertEnd("CHALLENGE COMPLETE");

            // Started again, the multiplier and the continue are fresh.
            Restart();
            // One swish after the restart gives 2. The 25 from the earlier run and its chain are
            // not carried over.
            Do("wait 1", "tap", "swish");
            Assert.Equal("2", Score);
            // The continue was declined in the first run, yet it is offered again here.
            Do("wait 11", "ground");
            Assert.True(UI.rewardedVideoPanel.activeSelf);
        }

        [Fact]
        public void NormalLikeWithoutMult_EveryHoopGivesOnePoint()
        {
            // Two swishes set the ball burning here too, but a rim shot then leaves 3 points in
            // all and no chain text.
            Start("NormalLikeWithoutMultGameMode");
            Do("tap", "tap", "swish", "swish");
            Assert.True(CurrentBall().IsBurning);
            Do("rim");
            Assert.Equal("3", Score);
            Assert.False(CurrentBall().IsBurning);
            Assert.False(UI.chainPerfectText.gameObject.activeSelf);
        }

        [Fact]
        public void CrazyHoop_TheHoopKeepsMovingOnItsSide()
        {
            Start("CrazyHoopGameMode");
            // After two seconds the hoop is in motion, so its position differs 0.2 s later.
            Do("tap", "wait 2");
            Vector3 before = CurrentHoop().transform.position;
            Do("wait 0.2");
            Vector3 after = CurrentHoop().transform.position;
            Assert.NotEqual(before, after);
            // The moving hoop's x stays between 1 and 4.
            Assert.InRange(after.x, 1f, 4f);
            Do("tap", "swish");
            Assert.Equal("1", Score);
        }

        [Fact]
        public void DeadlyRoofBottom_HoopsSettleAtTheSideInTheirBand()
        {
            Start("DeadlyRoofBottomGameMode");
            // One second lets the first hoop settle at x 4.5, with its height between -1 and 3.5.
            Do("tap", "wait 1");
            Vector3 hoop = CurrentHoop().transform.position;
            Assert.Equal(4.5f, hoop.x, 3);
            Assert.InRange(hoop.y, -1f, 3.5f);
            Do("swish", "wait 1");
            Assert.Equal("1", Score);
            // After a score, the next hoop settles on the opposite side, at x -4.5.
            Assert.Equal(-4.5f, CurrentHoop().transform.position.x, 3);
        }

        [Fact]
        public void PerfectOrDie_ARimShotEndsTheRunAndOnlyTheCurrentHoopScores()
        {
            // With a goal of 3, a swish then a rim shot leave the score at 2, and the rim shot
            // opens the continue offer.
            Start("PerfectOrDieGameMode", 3);
            Do("tap", "tap", "swish", "rim");
            Assert.Equal("2", Score);
            Assert.True(UI.rewardedVideoPanel.activeSelf);
            // Exit is refused while the offer is open. Watching the video resumes play, and the
            // next swish makes 3.
            Assert.NotNull(Play.Command("click exit"));
            Do("click watch", "swish");
            Assert.Equal("3", Score);
            // A second rim shot, after the continue has been used, ends the run as failed, and
            // exit is still refused on the end screen.
            Do("wait 1", "rim");
            AssertEnd("CHALLENGE FAILED");
            Assert.NotNull(Play.Command("click exit"));
        }

        [Fact]
        public void NoPerfectNoPoints_OnlySwishesScore()
        {
            Start("NoPerfectNoPointsGameMode", 1);
            // With a goal of 1, a rim shot adds nothing and a swish adds the single point.
            Do("tap", "tap", "rim");
            Assert.Equal("0", Score);
            Do("swish");
            Assert.Equal("1", Score);
            Assert.True(ChallengeManager.instance.CurrentChallenge.IsValid());
        }

        [Fact]
        public void MovingHoops_TheHoopPatrolsUpAndDown()
        {
            Start("MovingHoopsGameMode");
            // Heights are sampled after the first hoop has had a second to appear. The 0.01
            // margins absorb float error at the ends of the patrol.
            Do("tap", "wait 1");
            float[] heights = PatrolHeights();
            Assert.All(heights, y => Assert.InRange(y, -0.51f, 5.01f));
            // A spread above 4 shows the hoop travels most of its band instead of jittering in
            // place.
            Assert.True(heights.Max() - heights.Min() > 4);
            Do("swish");
            Assert.Equal("1", Score);
        }

        [Fact]
        public void MeteorJam_JumpThenShootAndANewBallAfterEachScore()
        {
            Start("MeteorJamMode");
            // Console.Error is swapped for the first tap only and restored in finally. The first
            // tap must log no error.
            var log = new System.IO.StringWriter();
            System.IO.TextWriter error = System.Console.Error;
            System.Console.SetError(log);
            try { Do("tap"); }
            finally { System.Console.SetError(error); }
            Assert.Empty(log.ToString());
            // The second tap throws the ball, which turns dynamic without burning. The third tap,
            // in the air, sets it burning and clears the jump prompt.
            Do("tap");
            Ball ball = CurrentBall();
            Assert.Equal(RigidbodyType2D.Dynamic, ball.references.rigid2d.bodyType);
            Assert.False(ball.IsBurning);
            Do("tap");
            Assert.True(ball.IsBurning);
            Assert.DoesNotContain("TAP TO JUMP", Play.Screen());
            // After a score and a second, a new ball replaces the old one and waits kinematic.
            Do("swish", "wait 1");
            Assert.Equal("1", Score);
            Assert.NotSame(ball, CurrentBall());
            Assert.Equal(RigidbodyType2D.Kinematic, CurrentBall().references.rigid2d.bodyType);
            // A missed shot opens the continue offer. After watching, a second miss ends the run
            // as failed.
            Do("ground", "tap", "tap", "ground", "wait 1");
            Assert.True(UI.rewardedVideoPanel.activeSelf);
            Do("click watch", "wait 1", "tap", "tap", "ground", "wait 1");
            AssertEnd("CHALLENGE FAILED");

            // Started again, a miss offers the continue once more.
            Restart();
            // The restarted mode offers the continue again on its first miss.
            Do("tap", "tap", "ground", "wait 1");
            Assert.True(UI.rewardedVideoPanel.activeSelf);
        }

        [Fact]
        public void MeteorJamWithMovingHoops_HoopsPatrolTheirBand()
        {
            Start("MeteorJamWithMovingHoopsGameMode");
            Do("tap", "wait 1");
            float[] heights = PatrolHeights();
            // The band here is -0.5 to 4 with a spread above 3, narrower than in
            // MovingHoopsGameMode.
            Assert.All(heights, y => Assert.InRange(y, -0.51f, 4.01f));
            Assert.True(heights.Max() - heights.Min() > 3);
            Do("tap", "tap", "swish");
            Assert.Equal("1", Score);
        }

        [Fact]
        public void ColoredHoops_TimerWaitsForAPointAndTheGroundEndsAtOnce()
        {
            Start("ColoredHoopsMode", 3);
            // Leaving before the first hoop slides in still opens the menu.
            Input.Touch(Scene.Playfield);
            Engine.Run(2f / 60);
            Do("click exit");
            Assert.True(UI.menuPanel.activeSelf);
            // After two seconds of play, with no point scored yet, the timer bar is still full.
            Do("click play", "tap", "tap", "wait 2");
            Assert.Equal(1f, UI.timerBar.fillAmount);
            // A swish and a rim shot both score here, reaching the goal of 3.
            Do("swish", "rim");
            Assert.Equal("3", Score);
            // Landing after the timer ends the run at once, with no continue offered.
            Do("wait 11", "ground");
            Assert.False(UI.rewardedVideoPanel.activeSelf);
            AssertEnd("CHALLENGE COMPLETE");
        }

        [Fact]
        public void CutTheRope_TheSwingingBallIsReleasedByATap()
        {
            Start("CutTheRopeMode");
            // After 1.2 s the ball hangs kinematic on the rope. Its x, checked to two places, is
            // off zero, so it is mid-swing.
            Do("tap", "wait 1.2");
            Ball ball = CurrentBall();
            Assert.Equal(RigidbodyType2D.Kinematic, ball.references.rigid2d.bodyType);
            Vector3 swing = ball.transform.position;
            // The tap cuts the rope and launches the ball dynamic at a speed of 10, and the prompt
            // goes away.
            Do("tap");
            Assert.NotEqual(0, swing.x, 2);
            Assert.Equal(RigidbodyType2D.Dynamic, ball.references.rigid2d.bodyType);
            Assert.Equal(10f, ball.references.rigid2d.velocity.magnitude, 3);
            Assert.DoesNotContain("CUT THE ROPE", Play.Screen());
            Do("swish", "wait 1");
            Assert.Equal("1", Score);
            // A missed throw lands and opens the continue offer.
            Do("wait 1", "tap", "ground", "wait 1");
            Assert.True(UI.rewardedVideoPanel.activeSelf);

            // Released during its first swing, the new ball leaves the rope's pivot at rest.
            Do("click watch", "tap", "wait 1");
            // The pivot is read from the mode's references. Its angles must not change over 0.3 s
            // once the new ball is released.
            Transform pivot = ((CutTheRopeMode)GameManager.instance.CurrentMode).references.ballStartPosition;
            Vector3 angles = pivot.eulerAngles;
            Do("wait 0.3");
            Assert.Equal(angles, pivot.eulerAngles);
        }

        [Fact]
        public void Continue_WatchGivesANewBallAndOvertimeOnce()
        {
            Start("NormalLikeGameMode");
            // A clone of the normal ball prefab, renamed so it can be told apart, becomes the
            // challenge's special ball. PlayAgain then starts a run with it set.
            Ball prefab = InventoryManager.instance.CurrentBallParameters.Prefab;
            Ball special = Object.Instantiate(prefab, prefab.transform.parent);
            special.name = "Special Ball";
            ChallengeManager.instance.CurrentChallenge.challengeSpecialBall = ScriptableObject.CreateInstance<BallParameters>();
            ChallengeManager.instance.CurrentChallenge.challengeSpecialBall.Prefab = special;
            GameManager.instance.PlayAgain();
            // Landing before the timer runs out offers no continue.
            Do("tap", "tap", "ground");
            Assert.False(UI.rewardedVideoPanel.activeSelf);
            Do("wait 11");
            Assert.True(UI.timeOut.activeSelf);
            Ball first = CurrentBall();
            // Watching after the time-out hides the time-out, refills the bar above 0.9 and swaps
            // in a clone of the special ball.
            Do("ground", "click watch");
            Assert.False(UI.timeOut.activeSelf);
            Assert.True(UI.timerBar.fillAmount > 0.9f);
            Assert.NotSame(first, CurrentBall());
            Assert.Equal("Special Ball(Clone)", CurrentBall().name);
            // A second time-out offers no further continue and fails the run.
            Do("wait 11", "ground");
            Assert.False(UI.rewardedVideoPanel.activeSelf);
            AssertEnd("CHALLENGE FAILED");
        }

        [Fact]
        public void Continue_NotOfferedWithoutAReadyVideo()
        {
            Start("NormalLikeGameMode");
            // Reset after Start, so the run reaches its end with no rewarded video loaded.
            MoPubAndroid.Reset();
            Do("tap", "tap", "wait 11", "ground");
            Assert.False(UI.rewardedVideoPanel.activeSelf);
            AssertEnd("CHALLENGE FAILED");
        }

        [Fact]
        public void LeaveThenPlayAgain_AFreshModeWaitsForATap()
        {
            Start("NormalLikeGameMode");
            Do("tap", "tap", "swish");
            GameMode first = GameManager.instance.CurrentMode;
            // Exit leaves mid-run, and Play builds a new mode object.
            Do("click exit");
            Assert.True(UI.menuPanel.activeSelf);
            Do("click play");
            Assert.NotSame(first, GameManager.instance.CurrentMode);
            // A destroyed Unity object converts to false, so this checks that the old mode is
            // gone.
            Assert.False(first);
            Assert.Equal("0", Score);
            Assert.True(UI.readyPanel.activeSelf);
            // The fresh mode waits on the ready panel with a score of 0, and one tap starts it
            // with exactly one ball.
            Do("tap");
            Assert.True(UI.gamePanel.activeSelf);
            Assert.Single(Object.FindObjectsOfType<Ball>());
        }

        [Fact]
        public void Timer_RefillsOnScoreDrainsFasterAndTimesOutOnce()
        {
            Start("NormalLikeGameMode");
            // The first second passes before the throw and leaves the bar full.
            Do("tap", "wait 1");
            Assert.Equal(1f, UI.timerBar.fillAmount);
            // After the throw, 1.5 s drains the bar to 0.8, and a swish lifts it to 0.945.
            Do("tap", "wait 1.5");
            Assert.Equal(0.8f, UI.timerBar.fillAmount, 2);
            Do("swish");
            Assert.Equal(0.945f, UI.timerBar.fillAmount, 2);
            // Nine more seconds empty it, showing the time-out and the vignette.
            Do("wait 9");
            Assert.True(UI.timeOut.activeSelf);
            Assert.True(UI.vignette.activeSelf);
            // The time-out is hidden by hand, and a further second must not show it again.
            UI.timeOut.SetActive(false);
            Do("wait 1");
            Assert.False(UI.timeOut.activeSelf);
        }

        [Fact]
        public void UntimedAndFixedTimeChallenges()
        {
            // With time -1, thirty seconds pass with the timer bar hidden and no time-out.
            Start("NormalLikeGameMode", 10, -1);
            Do("tap", "tap", "wait 30");
            Assert.False(UI.timerBarContainer.gameObject.activeSelf);
            Assert.False(UI.timeOut.activeSelf);

            // The same mode started again with a fixed time drains it.
            ChallengeManager.instance.CurrentChallenge.Time = 5;
            Restart();
            Do("tap", "wait 2");
            Assert.Equal(0.5f, UI.timerBar.fillAmount, 2);

            // A fresh build with time 5 drains to 0.5 in two seconds, and a swish then leaves it
            // at 0.4.
            Start("NormalLikeGameMode", 10, 5);
            Do("tap", "tap", "wait 2");
            Assert.Equal(0.5f, UI.timerBar.fillAmount, 2);
            Do("swish");
            Assert.Equal(0.4f, UI.timerBar.fillAmount, 2);
        }
    }
}
