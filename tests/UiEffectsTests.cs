/*
 * Tests three UI effect components on bare objects with engine time run by hand: HelpGlow's pulse
 * window after the hint timestamp, RecordingPointer's fade and movement, and ShowOff's and
 * Spinner's rotations. uiObject gives each component a RectTransform and an Image on its own
 * object, and alphas samples the image's alpha once per 0.05 s frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiEffectsTests
{
    /// <summary>
    /// The Image is added before T, so T's code finds it on the same object; with no parent the
    /// object stays at the root.
    /// </summary>
    private static GameObject uiObject<T>(Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent);
        go.AddComponent<Image>();
        go.AddComponent(typeof(T));
        return go;
    }

    /// <summary>The image's alpha over each frame of the given time.</summary>
    private static float[] alphas(Image image, float seconds)
    {
        // 20 frames per second of 0.05 s each, so 29.9 s gives 598 samples.
        return Enumerable.Range(0, (int)(seconds * 20)).Select(i => { EngineHost.Frame(0.05f); return image.color.a; }).ToArray();
    }

    [Fact]
    public void HelpGlowPulsesFromThirtyToNinetySecondsAfterTheHintTimestamp()
    {
        EngineHost.Reset();
        // Running 5 s first puts the hint timestamp at 5. The glow stays at 0 for 29.9 s, passes
        // 0.5 by 31 s, peaks between 0.8 and 0.85 and dips near 0 up to 88 s, and is 0 by 90.2 s.
        EngineHost.Run(5f, 0.05f);
        CameraControls.hintHintTimestamp = Time.time;
        Image image = uiObject<HelpGlow>().GetComponent<Image>();

        Assert.All(alphas(image, 29.9f), a => Assert.Equal(0f, a));
        Assert.True(alphas(image, 1.1f).Max() > 0.5f);
        float[] pulsing = alphas(image, 57f);
        Assert.InRange(pulsing.Max(), 0.8f, 0.85f);
        Assert.InRange(pulsing.Skip(20).Min(), 0f, 0.05f);
        alphas(image, 2.2f);
        Assert.Equal(0f, image.color.a);
    }

    [Fact]
    public void RecordingPointerFadesInFollowsItsPointAndFadesOutOnceFullyShown()
    {
        EngineHost.Reset();
        InGameUI.uiCamera = null;
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        GameObject canvas = new GameObject("canvas");
        canvas.AddComponent<RectTransform>().position = new Vector3(100, 50, 0);
        RecordingPointer pointer = uiObject<RecordingPointer>(canvas.transform).GetComponent<RecordingPointer>();
        Image image = pointer.GetComponent<Image>();
        pointer.mainCamera = camera;
        pointer.worldPositionLast = new Vector3(0, 0, 10);
        pointer.worldPosition = new Vector3(4, 0, 10);
        pointer.startTime = Time.time;

        EngineHost.Frame(0.05f);
        // 0.05 s of fade gives 0.35, so the fade-in runs at 7 per second up to 0.7. The pointer
        // moves 20 × 0.05 = 1 unit, and its local position is its screen point minus the canvas
        // position (100, 50).
        Assert.Equal(0.35f, image.color.a, 2);
        // 20 units a second toward its point, placed where the camera sees it.
        Assert.Equal(new Vector3(1, 0, 10), pointer.worldPositionLast);
        Vector3 screen = camera.WorldToScreenPoint(new Vector3(1, 0, 10));
        Assert.Equal(new Vector3(screen.x - 100, screen.y - 50, 0), pointer.transform.localPosition);
        EngineHost.Frame(0.1f);
        Assert.Equal(0.7f, image.color.a, 3);

        // Asked to end early, it stays fully shown until 0.35 s from its start, then fades in 0.1 s.
        pointer.endTime = Time.time;
        Assert.All(alphas(image, 0.15f), a => Assert.Equal(0.7f, a, 3));
        EngineHost.Frame(0.06f);
        Assert.Equal(0.28f, image.color.a, 2);
        EngineHost.Frame(0.05f);
        // Unity's == on a destroyed object is true against null, so this shows the pointer
        // destroyed itself after the fade.
        Assert.True(pointer == null);
    }

    [Fact]
    public void ShowOffRocksAndSpinnerTurnsWithTime()
    {
        EngineHost.Reset();
        Transform showOff = uiObject<ShowOff>().transform;
        Transform mirrored = uiObject<ShowOff>().transform;
        mirrored.GetComponent<ShowOff>().direction = -1;
        Transform spinner = uiObject<Spinner>().transform;

        // Ten frames of 0.05 s. ShowOff's z angle is sin(3t) × 10, negated when direction is -1,
        // and Spinner turns at -200 degrees per second.
        EngineHost.Run(0.5f, 0.05f);
        float swing = Mathf.Sin(Time.time * 3f) * 10f;
        Assert.True(showOff.rotation == Quaternion.Euler(0, 0, swing));
        Assert.True(mirrored.rotation == Quaternion.Euler(0, 0, -swing));
        Assert.True(spinner.rotation == Quaternion.Euler(0, 0, -Time.time * 200f));
    }
}
