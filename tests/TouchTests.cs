/*
 * Tests touch on level elements through the real input path: drags that move an element's state,
 * taps that stamp, a hit forwarded to another element, a breakable added through start's edit
 * callback, an action camera that holds back input, a camera shake and a laser beam. at gives the
 * point along an element's two instance frames for a given fraction.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Touch on level elements through CameraControls.Update: drags move state, taps stamp, hits are
/// forwarded, a breakable breaks, action cameras block input, the camera shakes, a laser casts its beam.
/// </summary>
public class TouchTests
{
    static Vector3 at(Element e, float t)
    {
        // Vector3.Lerp clamps t to 0..1, so any t of 1 or more gives frame 1.
        return Vector3.Lerp(e.instance.frames[0].position, e.instance.frames[1].position, t);
    }

    [Fact]
    public void DragMovesStateAndFramesThenAStampAnimatesToTheEnd()
    {
        Play.start(5);
        Element lever = LevelBase5.leverFive;
        // A 20 px downward drag puts commited between 0.2 and 0.4, with current equal to it and no
        // stamp. The lever sits at twice its state along the frames, which reaches frame 1 once
        // the state is 0.5 or more.
        Play.drag(lever, new Vector2(0f, -20f));
        Assert.InRange(lever.commited, 0.2f, 0.4f);
        Assert.Equal(lever.commited, lever.current);
        Assert.False(LevelBase.wasStamped(lever));
        Assert.True((lever.gameObject.transform.localPosition - at(lever, 2f * lever.current)).magnitude < 1e-3f);

        // The second drag stamps the lever and makes it unusable, and the stamp then animates the
        // state to 1 within a second.
        Play.drag(lever, new Vector2(0f, -20f));
        Assert.True(LevelBase.wasStamped(lever));
        Assert.False(lever.usable);
        Play.wait(1f);
        Assert.Equal(1f, lever.current);
        Assert.False(LevelBase.isAnimating(lever));
        Assert.True((lever.gameObject.transform.localPosition - at(lever, 1f)).magnitude < 1e-3f);

        Element block = LevelBase5.gList[0];
        // This block stamps on a tap instead of a drag.
        Play.tap(block);
        Assert.True(LevelBase.wasStamped(block));
        Play.wait(1f);
        Assert.Equal(1f, block.current);
    }

    [Fact]
    public void TapsTurnSegmentsAboutTheirAxisThenTheActionCameraBlocksInputAndTheLaserCasts()
    {
        Play.start(8);
        // p1c2 is tapped twice and ends at 2/3, a third per tap. 2/3 of a turn is 240 degrees
        // about local z.
        foreach (Element e in new[] { LevelBase8.p1c1, LevelBase8.p1c2, LevelBase8.p1c3, LevelBase8.p1c2 }) {
            Play.tap(e);
            Play.wait(0.5f);
        }
        Element segment = LevelBase8.p1c2;
        Assert.Equal(2f / 3f, segment.current, 3);
        Vector3 turned = segment.gameObject.transform.localRotation * Vector3.right;
        Assert.True((turned - Quaternion.AngleAxis(240f, Vector3.forward) * Vector3.right).magnitude < 1e-3f);

        // While the action camera frame shows, a zoom tap leaves camMain on top; the frame hides
        // once the action ends.
        Assert.True(InGameUI.actionCameraFrame.activeSelf);
        Play.tap(LevelBase8.shelfZoom);
        Play.wait(1f);
        Assert.Equal("camMain", Play.view.reference.name);
        Play.wait(2f);
        Assert.False(InGameUI.actionCameraFrame.activeSelf);

        Element laser = LevelBase8.smallBallLaserLeft;
        Assert.True(laser.visible);
        Assert.NotNull(laser.laserHit);
        Vector3 toHit = laser.laserHit.gameObject.transform.position - laser.gameObject.transform.position;
        Assert.True(laser.laserHitEffect.activeSelf);
        Assert.True((laser.laserHitEffect.transform.position - laser.laserHit.gameObject.transform.position).magnitude < 1f);
        Transform beam = laser.gameObject.transform;
        // The beam's x to y scale ratio, times 100, lies within one unit short of the distance to
        // the hit element.
        Assert.InRange(beam.localScale.x / beam.localScale.y * 100f, toHit.magnitude - 1f, toHit.magnitude);
    }

    [Fact]
    public void ForwardedHitTakesTheTargetItem()
    {
        Play.start(12);
        // Tapping symbolFw puts item 5 into the inventory, hides item_symbol3 and makes the
        // forwarder unusable.
        Play.tap(LevelBase12.symbolFw);
        Assert.Contains(CameraControls.inventory, i => i != null && i.itemId == 5); // Items.Symbol3
        Assert.False(LevelBase12.item_symbol3.visible);
        Assert.False(LevelBase12.symbolFw.usable);
    }

    [Fact]
    public void TappingABreakableDropsItsPiecesShowsSmokeAndPlaysTheBreak()
    {
        // No level script names a breakable, so the test's scene has one: pickupNarrow tagged
        // `break`, with two registered elements hung under it as its pieces.
        Play.start(5, () => {
            // Runs before the level starts: it replaces pickupNarrow's tags with a single break
            // tag and reparents two elements under it. SetParent with true keeps their world
            // positions.
            Transform jar = SceneBuilder.level.transform.Find("pickupNarrow");
            SceneBuilder.level.GetComponent<LevelContainer>().levelData.instances.Single(i => i.identifier == "pickupNarrow").tags = new[] { new Tag { name = "break" } };
            SceneBuilder.level.transform.Find("doorLeftLock").SetParent(jar, true);
            SceneBuilder.level.transform.Find("note2coverLid").SetParent(jar, true);
        });
        Element jar = LevelBase5.pickupNarrow;
        Play.tap(jar);
        // The break makes the jar unusable, plays a jarBreak clip and spawns a Smoke clone 0.9
        // units above it. Each piece reaches state 1 at its frame 1, while doorRightLock, not a
        // piece, stays at 0.
        Assert.False(jar.usable);
        Assert.Contains(jar.soundActivate.source.clip, AudioLib.jarBreak.Select(c => c.clip));
        Assert.True(jar.soundActivate.source.isPlaying);
        GameObject smoke = GameObject.Find("Smoke(Clone)");
        Assert.True((smoke.transform.position - jar.gameObject.transform.position - Vector3.up * 0.9f).magnitude < 1e-3f);
        Play.wait(1f);
        foreach (Element piece in new[] { LevelBase5.doorLeftLock, LevelBase5.note2coverLid }) {
            Assert.Equal(1f, piece.current, 3);
            Assert.True((piece.gameObject.transform.localPosition - piece.instance.frames[1].position).magnitude < 1e-3f);
        }
        Assert.Equal(0f, LevelBase5.doorRightLock.current);
    }

    [Fact]
    public void ShakeJittersTheViewUntilItEnds()
    {
        Play.start(9);
        // The 3 s wait lets the camera come to rest first. The shake moves it by at most 0.5, and
        // one second later the offset rounds to 0 at one decimal place, so it is under 0.05.
        Play.wait(3f);
        Vector3 rest = SceneBuilder.mainCamera.transform.position;
        Play.tap(LevelBase9.leverDown);
        Assert.InRange((SceneBuilder.mainCamera.transform.position - rest).magnitude, 1e-6f, 0.5f);
        Play.wait(1f);
        Assert.Equal(0f, (SceneBuilder.mainCamera.transform.position - rest).magnitude, 1);
    }
}
