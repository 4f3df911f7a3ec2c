/*
 * Exercises Routine, Timer and TimeScaleController, and SplashScreen and RewardBoxVisual which run
 * on them, by ticking StandIn.Engine in steps and checking state between steps. The constructor
 * resets the engine with a unique save folder, and Run advances time in fixed ticks, so each
 * assertion lands at a known tick count. Several tests set UnityEngine.Time.timeScale to tell
 * scaled waits apart from real-time ones.
 */
using Host;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Galaga.RewardBox;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class RoutineTests
    {
        public RoutineTests()
        {
            StandIn.Engine.Reset();
            StandIn.Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "routine-tests-" + Guid.NewGuid());
        }

        /// <summary>
        /// Ticks while t &lt; seconds, so Run(1.125f) is 9 ticks of 0.125 s; the default dt is a
        /// power-of-two fraction, so the running sum is exact and the count never drifts by one.
        /// </summary>
        private static void Run(float seconds, float dt = 0.125f)
        {
            for (float t = 0; t < seconds; t += dt)
            {
                StandIn.Engine.Tick(dt);
            }
        }

        /// <summary>A splash whose music plays on, so its routine stays in the sequence under test.</summary>
        private static SplashScreen CreateSplash(out Image overlay, out Collider blocker)
        {
            var root = new GameObject("Splash");
            // Kept inactive while components and fields are wired, then activated so the splash
            // starts with its music already set.
            root.SetActive(false);
            var music = root.AddComponent<AudioSource>();
            // A 100 s clip keeps the music playing through every test's span.
            music.clip = new AudioClip { name = "SplashMusic", length = 100f };
            var splash = root.AddComponent<SplashScreen>();
            Wire.Set(splash, "splashMusic", music);
            var child = new GameObject("Overlay");
            child.transform.SetParent(root.transform);
            overlay = child.AddComponent<Image>();
            blocker = child.AddComponent<BoxCollider>();
            root.SetActive(true);
            music.Play();
            return splash;
        }

        [Fact]
        public void SplashRunsAcrossTheMainLoadWaitingRealSecondsThenScaledFade()
        {
            // Loading Main halves the time scale, which separates real-time waits from scaled
            // ones.
            StandIn.Engine.RegisterScene("Main", () => UnityEngine.Time.timeScale = 0.5f);
            SplashScreen splash = CreateSplash(out Image overlay, out Collider blocker);

            // The splash's routine begins on the first tick, so its one-second wait ends a tick later.
            Run(1.125f);
            Assert.Equal("Main", StandIn.Engine.ActiveScene);
            Assert.True(splash != null);

            // Three real seconds after the load the fade starts, although time runs at half speed.
            Run(2.875f);
            Assert.Equal(1f, overlay.canvasRenderer.GetAlpha());
            Run(0.125f);
            Assert.True(overlay.canvasRenderer.GetAlpha() < 1f);

            // The 0.3 s fade wait is scaled: 0.6 real seconds at half speed.
            Run(0.5f);
            // Still enabled 0.5 s after the fade was seen to start; one more tick passes the 0.6 s
            // and disables it.
            Assert.True(blocker.enabled);
            Run(0.125f);
            Assert.False(blocker.enabled);
            Assert.Empty(StandIn.Engine.Errors);
        }

        [Fact]
        public void SplashDestroyedBeforeItsFirstWaitNeverLoadsMain()
        {
            StandIn.Engine.RegisterScene("Main", () => { });
            SplashScreen splash = CreateSplash(out Image overlay, out Collider blocker);

            // Destroyed before any tick, so its routine never begins and Main is never loaded;
            // ActiveScene stays null.
            UnityEngine.Object.Destroy(splash.gameObject);
            Run(2f);

            Assert.Null(StandIn.Engine.ActiveScene);
        }

        private static IEnumerator LinkThenWait(Routine child, Action afterLink)
        {
            // Links the child so stopping this routine also stops the child, then waits on it.
            yield return new LinkToStopRoutine(child);
            afterLink();
            yield return child;
        }

        [Fact]
        public void StoppingARoutineStopsTheRoutineLinkedToIt()
        {
            bool linked = false, childCompleted = false;
            Routine child = Routine.WaitForSeconds(1f, () => childCompleted = true);
            Routine parent = Routine.Start(LinkThenWait(child, () => linked = true));
            // Routine.Start does not run the body at once: the link is made on the first tick.
            Assert.False(linked);
            Run(0.125f);
            Assert.True(linked);

            parent.Stop();
            // A second Stop must be harmless.
            parent.Stop();
            Run(2f);

            Assert.False(childCompleted);
            // The child's one-second wait neither completes nor keeps waiting after the stop.
            Assert.False(child.keepWaiting);
        }

        [Fact]
        public void TimerFiresOnceWhenItsScaledTimeIsUp()
        {
            int fired = 0;
            Timer timer = Timer.StartTimer(0.5f, () => fired++);
            Assert.Equal(0, fired);

            // At time scale 0 a second of ticks adds no scaled time.
            UnityEngine.Time.timeScale = 0f;
            Run(1f);
            Assert.Equal(0, fired);
            Assert.False(timer.IsFinished);

            UnityEngine.Time.timeScale = 1f;
            // Three ticks give 0.375 s; the fourth reaches 0.5 s and fires it once, and later
            // ticks do not fire again.
            Run(0.375f);
            Assert.Equal(0, fired);
            Run(0.125f);
            Assert.Equal(1, fired);
            Assert.True(timer.IsFinished);
            Run(1f);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void ResumeRestoresTheScaleFromBeforeThePauseAndRepeatsAreHarmless()
        {
            var controller = new GameObject("Time").AddComponent<TimeScaleController>();
            // Resume without a pause leaves the scale at 1.
            controller.ResumeGame();
            Assert.Equal(1f, UnityEngine.Time.timeScale);

            controller.SetTimeScale(0.1f);
            controller.PauseGame();
            // The second pause must not overwrite the remembered 0.1 with 0, or resume would
            // restore 0.
            controller.PauseGame();
            Assert.Equal(0f, UnityEngine.Time.timeScale);
            Assert.True(controller.IsPaused);

            controller.ResumeGame();
            controller.ResumeGame();
            Assert.Equal(0.1f, controller.CurrentTimeScale);
            // ResetTimeScale goes back to 1 whatever scale was set before.
            controller.ResetTimeScale();
            Assert.Equal(1f, UnityEngine.Time.timeScale);
        }

        [Fact]
        public void RewardBoxCloseCallsBackAtTheEndOfItsClipWhileTimeIsStopped()
        {
            var box = new GameObject("RewardBox");
            var animation = box.AddComponent<Animation>();
            animation.AddClip(new AnimationClip { name = "Click", length = 0.5f }, "RewardBoxClick");
            var visual = box.AddComponent<RewardBoxVisual>();
            Wire.Set(visual, "animation", animation);
            // Time is stopped, so the close must be timed in unscaled seconds against the 0.5 s
            // clip.
            UnityEngine.Time.timeScale = 0f;
            int closed = 0;

            visual.Close(() => closed++);
            Run(0.375f);
            Assert.Equal(0, closed);
            // The routine's wait begins on the runner's next step, a tick after the clip started.
            Run(0.25f);
            Assert.Equal(1, closed);
            // No second callback comes later.
            Run(1f);
            Assert.Equal(1, closed);
        }
    }
}
