/*
 * Unit tests drive three visual helper components through a stepped frame clock: FPSCounter's
 * smoothed frame rate, ParticleSeek's per-frame pull of particles toward a target in world, local
 * and custom simulation spaces, and BloomWrapper's tweened bloom intensity. Each test starts with
 * Engine.Reset, builds its objects, advances frames with Engine.Frame, and checks the results
 * against numbers worked out by hand.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Game.Tests
{
    public class VisualHelpersTests
    {
        /// <summary>
        /// Shared tolerance for float checks, since tweened and vector results carry rounding
        /// error.
        /// </summary>
        const float Tol = 1e-4f;

        static void Near(Vector3 want, Vector3 got)
        {
            // Compares the length of the difference vector, so one check covers all three axes.
            Assert.True((want - got).magnitude < Tol, $"want {want}, got {got}");
        }

        // FPSCounter
        [Fact]
        public void FpsCounter_EasesTenPercentTowardEachFrameTime()
        {
            Engine.Reset();
            var fps = new GameObject("fps").AddComponent<FPSCounter>();
            Engine.Frame(0.1f);  // 0 -> 0.01
            Assert.Equal(100f, fps.GetCurrentFPS(), 0.01f);
            Engine.Frame(0.05f); // 0.01 -> 0.014
            // 0.01 + 0.1 * (0.05 - 0.01) = 0.014.
            Assert.Equal(1f / 0.014f, fps.GetCurrentFPS(), 0.01f);
        }

        [Fact]
        public void FpsCounter_SkipsPausedFrames()
        {
            Engine.Reset();
            var fps = new GameObject("fps").AddComponent<FPSCounter>();
            // Time.timeScale is global, so the finally block restores it even when an assert
            // fails.
            try
            {
                Time.timeScale = 0;
                Engine.Frame(0.1f);
                // With no unpaused frame yet, the smoothed time stays at zero, and its reciprocal
                // is infinity.
                Assert.True(float.IsPositiveInfinity(fps.GetCurrentFPS()));
                Time.timeScale = 1;
                Engine.Frame(0.1f);
                Time.timeScale = 0;
                Engine.Frame(0.5f);
                // The paused 0.5 s frame leaves the 0.01 from the single unpaused frame untouched.
                Assert.Equal(100f, fps.GetCurrentFPS(), 0.01f);
            }
            finally { Time.timeScale = 1; }
        }

        // ParticleSeek
        static ParticleSystem Seeker(Vector3 target, Vector3 particlePos, Vector3 particleVel)
        {
            var go = new GameObject("ps");
            var ps = go.AddComponent<ParticleSystem>();
            var seek = go.AddComponent<ParticleSeek>();
            seek.target = new GameObject("target").transform;
            seek.target.position = target;
            // With force 10 and the 0.02 s frame in VelAfterFrame, each frame's pull adds 0.2
            // along the unit direction.
            seek.force = 10f;
            ps.SetParticles(new[] { new ParticleSystem.Particle { position = particlePos, velocity = particleVel } }, 1);
            return ps;
        }

        static Vector3 VelAfterFrame(ParticleSystem ps)
        {
            Engine.Frame(0.02f);
            var got = new ParticleSystem.Particle[1];
            ps.GetParticles(got);
            return got[0].velocity;
        }

        [Fact]
        public void ParticleSeek_World_AddsForceTimesDeltaAlongUnitDirection()
        {
            Engine.Reset();
            var ps = Seeker(new Vector3(3, 4, 0), Vector3.zero, new Vector3(1, 0, 0));
            var main = ps.main; main.simulationSpace = ParticleSystemSimulationSpace.World;
            ps.transform.position = new Vector3(50, 50, 0); // ignored
            // From the origin, target (3,4,0) has unit direction (0.6,0.8,0), and 0.2 times that
            // is (0.12,0.16,0), added to the starting (1,0,0).
            Near(new Vector3(1.12f, 0.16f, 0), VelAfterFrame(ps));
        }

        [Fact]
        public void ParticleSeek_Local_UsesSystemTransform()
        {
            Engine.Reset();
            // Local (1,0,0) scaled by 2, turned 90 deg about z, moved by (10,0,0): world (10,2,0).
            // The world pull (0.12,0.16) is added in local space: turned back and halved.
            var ps = Seeker(new Vector3(13, 6, 0), new Vector3(1, 0, 0), Vector3.zero);
            var main = ps.main; main.simulationSpace = ParticleSystemSimulationSpace.Local;
            ps.transform.position = new Vector3(10, 0, 0);
            ps.transform.rotation = Quaternion.Euler(0, 0, 90);
            ps.transform.localScale = Vector3.one * 2;
            // Turning (0.12,0.16) back by -90 deg about z gives (0.16,-0.12), and halving that
            // gives (0.08,-0.06).
            Near(new Vector3(0.08f, -0.06f, 0), VelAfterFrame(ps));
        }

        [Fact]
        public void ParticleSeek_Custom_UsesCustomTransform()
        {
            Engine.Reset();
            var ps = Seeker(Vector3.zero, new Vector3(0, 2, 0), Vector3.zero);
            var space = new GameObject("space").transform;
            space.position = new Vector3(0, 8, 0);
            space.localScale = Vector3.one * 2; // particle at world (0,12,0)
            var main = ps.main;
            main.simulationSpace = ParticleSystemSimulationSpace.Custom;
            main.customSimulationSpace = space;
            ps.transform.position = new Vector3(0, -50, 0); // own transform ignored
            // From (0,12,0), the target at the origin lies straight down, so the world pull is
            // (0,-0.2,0), halved by the space's scale to (0,-0.1,0).
            Near(new Vector3(0, -0.1f, 0), VelAfterFrame(ps));
        }

        // BloomWrapper
        static BloomWrapper Wrapper()
        {
            var w = new GameObject("bloom").AddComponent<BloomWrapper>();
            // A fresh profile for each test keeps intensity writes from carrying over between
            // tests.
            w.postProcessingProfile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            w.minBloom = 1f;
            w.maxBloom = 5f;
            return w;
        }

        static float Intensity(BloomWrapper w) => w.postProcessingProfile.bloom.settings.bloom.intensity;

        [Fact]
        public void Bloom_InitSetsMinBloom()
        {
            Engine.Reset();
            var w = Wrapper();
            w.Init();
            Assert.Equal(1f, Intensity(w));
        }

        // OutQuad at half time is 0.75 of the way.
        [Theory]
        [InlineData(true, 1f, 4f, 5f)]
        [InlineData(false, 5f, 2f, 1f)]
        public void Bloom_JumpsToOppositeEndThenFades(bool state, float jump, float half, float end)
        {
            // With state true the intensity jumps to min and rises, reaching 1 + 0.75*4 = 4 at
            // half time. With false it jumps to max and falls, reaching 5 - 0.75*4 = 2.
            Engine.Reset();
            var w = Wrapper();
            w.Init();
            w.Bloom(state, 1f);
            Assert.Equal(jump, Intensity(w));
            Engine.Frame(0.5f);
            Assert.Equal(half, Intensity(w), Tol);
            Engine.Frame(0.5f);
            Assert.Equal(end, Intensity(w), Tol);
        }

        [Fact]
        public void FlashBloom_FadesFromMaxToMin()
        {
            Engine.Reset();
            var w = Wrapper();
            w.Init();
            // Same path as Bloom(false, ...): 5 at the start, 2 at half time, min 1 at the end.
            w.FlashBloom(1f);
            Assert.Equal(5f, Intensity(w));
            Engine.Frame(0.5f);
            Assert.Equal(2f, Intensity(w), Tol);
            Engine.Frame(0.5f);
            Assert.Equal(1f, Intensity(w), Tol);
        }

        [Fact]
        public void Bloom_NewCallKillsRunningFade()
        {
            Engine.Reset();
            var w = Wrapper();
            // No Init here, because Bloom's own jump to min is all the test needs before fading up
            // over 2 s.
            w.Bloom(true, 2f);
            Engine.Frame(0.5f);
            w.Bloom(false, 0.5f); // finishes before the old fade would
            Engine.Frame(0.5f);
            Engine.Frame(0.5f); // a live old fade would write 4.75 here
            // At 1.5 of 2 s the old fade's OutQuad value is 0.9375, giving 1 + 0.9375*4 = 4.75, so
            // reading 1 shows that only the new fade ran.
            Assert.Equal(1f, Intensity(w), Tol);
        }
    }
}
