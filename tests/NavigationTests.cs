/*
 * Tests camera navigation end to end through Play: start a level, tap zoom elements or drag on
 * empty screen, run frames, then read the top of CameraControls.cameraStack through Play.view.
 * Arrival is judged from the main camera's distance to the view's reference object, and turning
 * from the view's axisX and axisY. Some tests also check how the camera follows a crane and how
 * the rotation hint images fade.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Camera navigation through CameraControls.Update: zoom taps push views, back pops or recenters,
/// drags turn the view by its camera type, a crane turns with its view, the rotation hints fade.
/// </summary>
public class NavigationTests
{
    static float cameraTo(Element reference)
    {
        // The distance from the main camera to the reference object; the tests take under 0.1 as
        // arrived.
        return (SceneBuilder.mainCamera.transform.position - reference.gameObject.transform.position).magnitude;
    }

    [Fact]
    public void ZoomPushesAlongItsViaAndBackPopsWithinTheStackLimit()
    {
        Play.start(5);
        Play.tap(LevelBase5.camUpZoom);
        Play.wait(2f);
        Assert.Equal("camUp", Play.view.reference.name);
        // The push moves through both via points and then the target, and the pop walks them back
        // in reverse, ending at camMain.
        Assert.Equal(new[] { LevelBase5.camUpViaList[0], LevelBase5.camUpViaList[1], LevelBase5.camUp }, Play.view.via);
        Assert.True(cameraTo(LevelBase5.camUp) < 0.1f);

        // While the limit is set at this view, back keeps camUp on top; after unlocking, back pops
        // it. A back at camMain leaves a single entry on the stack.
        CameraControls.limitCameraStackFromHere();
        Play.back();
        Assert.Equal("camUp", Play.view.reference.name);
        CameraControls.unlockCameraStackLimit();
        Play.back();
        Assert.Equal("camMain", Play.view.reference.name);
        Assert.Equal(new[] { LevelBase5.camUpViaList[1], LevelBase5.camUpViaList[0], LevelBase5.camMain }, Play.view.via);
        Play.back();
        Assert.Single(CameraControls.cameraStack);
    }

    [Fact]
    public void TurnedViewRecentersOnBackBeforeItPops()
    {
        Play.start(10);
        Play.tap(LevelBase10.step1);
        Play.wait(2f);
        // A 300 px left drag turns step1's view to axisX 50. The first back only recenters axisX
        // to 0 and keeps the view; the second back pops it.
        Play.dragEmpty(new Vector2(-300f, 0f));
        Play.wait(1f);
        Assert.Equal(50f, Play.view.axisX, 3);
        Play.back();
        Assert.Equal("camStep1", Play.view.reference.name);
        Assert.Equal(0f, Play.view.axisX, 3);
        Play.back();
        Assert.Equal("camMain", Play.view.reference.name);
    }

    /// <summary>A drag left of 300 px (about 190 degrees) or right of 100 px, as each level's first view takes it.</summary>
    [Theory]
    [InlineData(8, -300f, 0f, 25f, 0f)]     // LookX50
    [InlineData(14, -300f, 0f, 100f, 0f)]   // LookX200
    [InlineData(11, 100f, 0f, 298f, 0f)]  // LookX360 wraps
    [InlineData(102, 100f, 0f, 298f, 0f)] // the auto-camera view is LookX360
    [InlineData(12, 0f, -300f, 0f, 40f)]    // LookYP40
    [InlineData(12, 0f, 300f, 0f, 0f)]
    public void DragTurnsTheViewWithinItsType(int level, float dx, float dy, float axisX, float axisY)
    {
        // A 300 px left drag hits the cap of the view's type: 25 for LookX50 and 100 for LookX200.
        // On a LookX360 view a 100 px right drag wraps to 298. On LookYP40 a downward drag reaches
        // 40 and an upward one stays at 0.
        Play.start(level);
        Play.dragEmpty(new Vector2(dx, dy));
        Assert.Equal(axisX, Play.view.axisX, 0);
        Assert.Equal(axisY, Play.view.axisY, 0);
    }

    /// <summary>Level 13's LookX180 and LookY180 views, reached by their zoom taps, clamp at 90 degrees each way.</summary>
    [Fact]
    public void HalfTurnViewsClampAtNinetyEachWay()
    {
        // Seeds Unity's Random before the level loads, so any random choices level 13 makes repeat
        // from run to run.
        Random.InitState(13);
        Play.start(13);
        Play.tap(LevelBase13.downMiddleZoom);
        Play.wait(2f);
        Assert.Equal("camDownMiddle", Play.view.reference.name);
        Play.dragEmpty(new Vector2(-300f, 0f));
        Assert.Equal(90f, Play.view.axisX, 0);
        // After the first drag sits at +90, a 600 px right drag would pass far beyond -90 and is
        // clamped there.
        Play.dragEmpty(new Vector2(600f, 0f));
        Assert.Equal(-90f, Play.view.axisX, 0);

        Play.back();
        Play.tap(LevelBase13.rotPuzzleZoom);
        Play.wait(2f);
        Assert.Equal("camRotPuzzle", Play.view.reference.name);
        Play.dragEmpty(new Vector2(0f, -300f));
        Assert.Equal(90f, Play.view.axisY, 0);
        Play.dragEmpty(new Vector2(0f, 600f));
        Assert.Equal(-90f, Play.view.axisY, 0);
    }

    [Fact]
    public void CraneTurnsWithinItsLimitsAndTheViewFollowsIt()
    {
        Play.start(8);
        Play.tap(LevelBase8.leftBallZoom);
        Play.wait(2f);
        Assert.Equal("camLeftBall", Play.view.reference.name);
        // The drag turns smallBallLeft's yaw into 140 to 250 and its pitch into 290 to 355. Euler
        // angles wrap, so that pitch is a tilt of 5 to 70 degrees below zero. The camera then
        // looks along camLeftBall's rotated -right.
        Play.dragEmpty(new Vector2(-150f, 40f));
        Play.wait(2f);
        Vector3 angles = LevelBase8.smallBallLeft.gameObject.transform.eulerAngles;
        Assert.InRange(angles.y, 140f, 250f);
        Assert.InRange(angles.x, 290f, 355f);
        Vector3 forward = SceneBuilder.mainCamera.transform.forward;
        Assert.True((forward - LevelBase8.camLeftBall.gameObject.transform.rotation * -Vector3.right).magnitude < 0.02f);
        Assert.True(forward.z < 0f, "the view turned with the crane");
    }

    [Fact]
    public void RotationHintsFadeAfterATurnAndStayOffInFixedViews()
    {
        Play.start(8);
        // After a horizontal turn the X hint shows above 0.5 and fades to 0.2. The Y hint stays at
        // 0 on a view that doesn't turn vertically, and the fixed shelf view shows no X hint.
        Play.dragEmpty(new Vector2(-100f, 0f));
        Assert.True(InGameUI.rotationHintXImage.color.a > 0.5f);
        Play.wait(2f);
        Assert.Equal(0.2f, InGameUI.rotationHintXImage.color.a, 3);
        Assert.Equal(0f, InGameUI.rotationHintYImage.color.a, 3);

        Play.tap(LevelBase8.shelfZoom);
        Play.wait(2f);
        Assert.Equal("camShelf", Play.view.reference.name);
        Assert.Equal(0f, InGameUI.rotationHintXImage.color.a, 3);

        Play.start(12);
        Play.dragEmpty(new Vector2(0f, -100f));
        Assert.True(InGameUI.rotationHintYImage.color.a > 0.4f);
        Assert.Equal(0f, InGameUI.rotationHintXImage.color.a, 3);
    }
}
