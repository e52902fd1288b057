/*
 * Checks LevelBase's static state helpers on bare Element objects with no level loaded, moving
 * engine time frame by frame where a test needs it. Each test builds its own element, calls the
 * stamp, state, bounds, timer or hotspot helpers, and asserts on their return values and on the
 * element's current and commited fields. xUnit makes a new class instance for each test, so the
 * constructor's SceneBuilder reset clears shared engine state before every test.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// LevelBase's rules on bare elements, with time run by the engine: stamps and their return values,
/// the animation they start, the repeat modes and bounds, timers, hotspots and closeEnough.
/// </summary>
public class LevelBaseTests
{
    public LevelBaseTests() { SceneBuilder.reset(); }

    /// <summary>
    /// Clamp is the default; tests that need wrapping pass Repeat or LoopUntilStamped.
    /// </summary>
    static Element element(RepeatMode mode = RepeatMode.Clamp) { return new Element { repeatMode = mode }; }

    /// <summary>Runs frames, animating the element as CameraControls does every frame.</summary>
    static void run(Element e, float seconds)
    {
        // The frame count is seconds times 60, rounded: 0.4 s gives 24 frames and 1.25 s gives 75.
        // Each frame moves engine time first and then animates the element, in the same order as
        // the game loop.
        for (int i = 0; i < (int)System.Math.Round(seconds * 60f); i++) {
            EngineHost.Frame();
            LevelBase.stateAnimate01(e, true);
        }
    }

    [Fact]
    public void StampStartsOncePerDirectionAndUnstampAllowsARestart()
    {
        Element e = element();
        // A stamp in the same direction reports false, but the reversed direction (-1) reports
        // true once. unstamp clears both the stamp and the running animation, so the same
        // direction can start again.
        Assert.True(LevelBase.stampNow(e));
        Assert.False(LevelBase.stampNow(e));
        Assert.True(LevelBase.stampNow(e, -1f));
        Assert.False(LevelBase.stampNow(e, -1f));
        LevelBase.unstamp(e);
        Assert.False(LevelBase.wasStamped(e));
        Assert.False(LevelBase.isAnimating(e));
        Assert.True(LevelBase.stampNow(e, -1f));
    }

    [Fact]
    public void StampWaitsItsDelayThenRunsToTheEndAndBack()
    {
        Element e = element();
        // The test reads the arguments as a rate of 2 per second and a 0.5 s delay. After 0.4 s
        // the state is still 0 but counts as animating, so the delay is part of the animation. At
        // 0.75 s there has been about 0.25 s of motion, so the state is near 0.5.
        LevelBase.stampNow(e, 2f, 0.5f);
        run(e, 0.4f);
        Assert.Equal(0f, e.current);
        Assert.True(LevelBase.isAnimating(e));
        run(e, 0.35f);
        Assert.InRange(e.current, 0.4f, 0.6f);
        run(e, 0.5f);
        Assert.Equal(1f, e.current);
        Assert.Equal(1f, e.commited);
        Assert.False(LevelBase.isAnimating(e));

        // At rate -4 the run from 1 back to 0 takes 0.25 s, so 0.3 s is enough to finish.
        Assert.True(LevelBase.stampNow(e, -4f));
        Assert.True(LevelBase.isAnimating(e));
        run(e, 0.3f);
        Assert.Equal(0f, e.current);
        Assert.False(LevelBase.isAnimating(e));

        // In Repeat mode 1.25 s at rate 1 wraps to 0.25, and the animation keeps going past the
        // end instead of stopping.
        Element wheel = element(RepeatMode.Repeat);
        LevelBase.stampNow(wheel, 1f);
        run(wheel, 1.25f);
        Assert.Equal(0.25f, wheel.current, 2);
        Assert.True(LevelBase.isAnimating(wheel));
    }

    [Fact]
    public void TheHighlightIsTheStateTimesAnimateMaterialToAndZeroLeavesTheMaterialAlone()
    {
        Element e = element();
        e.gameObject = new GameObject("lamp");
        MeshRenderer renderer = e.gameObject.AddComponent<MeshRenderer>();
        // stateAnimate01 writes state times animateMaterialTo into _Highlight: 0.5 × -1 = -0.5.
        // After animateMaterialTo is set to 0, the material keeps -0.5 even though the state is
        // now 0.8.
        LevelBase.stateSet(e, 0.5f, true);
        e.animateMaterialTo = -1f;
        LevelBase.stateAnimate01(e, true);
        Assert.Equal(-0.5f, renderer.material.GetFloat("_Highlight"));
        LevelBase.stateSet(e, 0.8f, true);
        e.animateMaterialTo = 0f;
        LevelBase.stateAnimate01(e, true);
        Assert.Equal(-0.5f, renderer.material.GetFloat("_Highlight"));
    }

    [Fact]
    public void RepeatModesAndBoundsKeepTheStateWhileOffsetReturnsTheRawValue()
    {
        Element clamp = element();
        // stateOffset returns the raw sum (0 + 1.5 = 1.5), while Clamp pins current and commited
        // to 1. Passing false as the third argument leaves commited at 1.
        Assert.Equal(1.5f, LevelBase.stateOffset(clamp, 1.5f));
        Assert.Equal(1f, clamp.current);
        Assert.Equal(1f, clamp.commited);
        Assert.Equal(0.5f, LevelBase.stateOffset(clamp, -0.5f, false));
        Assert.Equal(1f, clamp.commited);

        Element repeat = element(RepeatMode.Repeat);
        // Repeat wraps -0.25 to 0.75, and exactly 1 wraps to 0.
        Assert.Equal(-0.25f, LevelBase.stateOffset(repeat, -0.25f));
        Assert.Equal(0.75f, repeat.current, 5);
        LevelBase.stateSet(repeat, 1f, true);
        Assert.Equal(0f, repeat.current);

        Element loop = element(RepeatMode.LoopUntilStamped);
        // LoopUntilStamped wraps like Repeat until the element is stamped. The stamp's 100 s delay
        // keeps the animation from moving the state, and from then on 1.25 clamps to 1.
        LevelBase.stateSet(loop, 1.25f, true);
        Assert.Equal(0.25f, loop.current, 5);
        LevelBase.stampNow(loop, 1f, 100f);
        LevelBase.stateSet(loop, 1.25f, true);
        Assert.Equal(1f, loop.current);

        Element bounded = element(RepeatMode.Repeat);
        // With bounds 0.2 to 0.6 the span is 0.4, so 0.7 (0.1 past the top) wraps to 0.3. In Clamp
        // mode, 0.1 is pinned to the lower bound 0.2.
        LevelBase.boundsSet(bounded, 0.2f, 0.6f);
        LevelBase.stateSet(bounded, 0.7f, true);
        Assert.Equal(0.3f, bounded.current, 5);
        bounded.repeatMode = RepeatMode.Clamp;
        LevelBase.stateSet(bounded, 0.1f, true);
        Assert.Equal(0.2f, bounded.current);
    }

    [Fact]
    public void TimerFiresAfterItsDurationOnceWithResetAndNeverUnarmed()
    {
        // -1 means unarmed, and waitForTimer returns false. Once armed, it returns false at 0.5 s
        // and true at 1.1 s, and it keeps firing until reset is passed. Reset fires once and puts
        // the timer back to -1.
        float timer = -1f;
        Assert.False(LevelBase.waitForTimer(ref timer, 0f));
        LevelBase.stampTimer(ref timer);
        EngineHost.Run(0.5f);
        Assert.False(LevelBase.waitForTimer(ref timer, 1f));
        EngineHost.Run(0.6f);
        Assert.True(LevelBase.waitForTimer(ref timer, 1f));
        Assert.True(LevelBase.waitForTimer(ref timer, 1f, true));
        Assert.Equal(-1f, timer);
        Assert.False(LevelBase.waitForTimer(ref timer, 1f, true));
    }

    [Fact]
    public void HotspotsSelectWithinRadiusPickTheNearestAndMoveCommitedAlong()
    {
        // Four steps give five positions from 0 to 1, each with a radius of half a step (0.125).
        Hotspot[] regular = LevelBase.regularHotspots(4);
        Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 1f }, System.Array.ConvertAll(regular, h => h.position));
        Assert.Equal(0.125f, regular[2].radius);

        Hotspot[] ends = { new Hotspot(0f, 0.1f), new Hotspot(1f, 0.1f) };
        Element e = element();
        // 0.3 lies outside both 0.1 radii, so selectedHotspot returns -1, while pickHotspotIndex
        // still returns the nearest one, at 0.
        LevelBase.stateSet(e, 0.3f, true);
        Assert.Equal(-1, LevelBase.selectedHotspot(e, ends));
        Assert.Equal(0, LevelBase.pickHotspotIndex(e, ends));
        LevelBase.stateSet(e, 0.95f, true);
        Assert.Equal(1, LevelBase.selectedHotspot(e, ends));

        // This leaves commited at 0.95. Moving by 0.2 then shifts both fields, current 0.5 to 0.7
        // and commited 0.95 to 1.15, and commited is not clamped.
        LevelBase.stateSet(e, 0.5f, false);
        LevelBase.moveTowardsHotspot(e, ends[1], 0.2f);
        Assert.Equal(0.7f, e.current, 5);
        Assert.Equal(1.15f, e.commited, 5);
        LevelBase.currentToHotspot(e, ends[0]);
        Assert.Equal(0f, e.commited);

        Element wheel = element(RepeatMode.Repeat);
        // From 0.9, a step of 0.5 would reach 1.4 and wrap to 0.4. Instead it stops at the hotspot
        // at 1, which Repeat wraps to 0.
        LevelBase.stateSet(wheel, 0.9f, true);
        LevelBase.moveTowardsHotspot(wheel, regular[4], 0.5f);
        Assert.Equal(0f, wheel.current);
    }

    [Theory]
    [InlineData(1f, 1.01f, 0.01f, true)]
    [InlineData(1f, 0.98f, 0.01f, false)]
    [InlineData(1f, 1.0005f, 0.001f, true)]
    [InlineData(1f, 1.002f, 0.001f, false)]
    public void CloseEnoughHoldsWithinEpsilon(float a, float b, float epsilon, bool close)
    {
        // A difference about equal to epsilon counts as close, and twice epsilon does not.
        Assert.Equal(close, LevelBase.closeEnough(a, b, epsilon));
    }
}
