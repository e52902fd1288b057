/*
 * Tests check UnityUtils against fixed expected values: quality-level comparisons against the
 * current level, rectangle arithmetic, colour and hex conversions, minMove, Base64 and its
 * '/'-to-'-' variant, and BroadcastAll over a small object hierarchy. Tests that read
 * EngineHost.Log or depend on scene objects call EngineHost.Reset first.
 */
using UnityEngine;
using Xunit;

public class UnityUtilsTests
{
    /// <summary>
    /// Counts how often Hint runs and keeps the last argument. Hint is private and is only reached
    /// through the method name passed to BroadcastAll.
    /// </summary>
    private class Receiver : MonoBehaviour
    {
        public int calls;
        public object message;

        void Hint(object message) { calls++; this.message = message; }
    }

    [Fact]
    public void QualityChecksCompareWithTheCurrentLevelAndLogAnUnknownName()
    {
        EngineHost.Reset();
        // The project runs at "Good", between "Fast" and "Beautiful".
        Assert.True(UnityUtils.checkQualityLevelMoreOrEqual("Fast") && UnityUtils.checkQualityLevelMoreOrEqual("Good"));
        Assert.False(UnityUtils.checkQualityLevelMoreOrEqual("Beautiful"));
        Assert.True(UnityUtils.checkQualityLevelLessOrEqual("Beautiful") && UnityUtils.checkQualityLevelLessOrEqual("Good"));
        Assert.False(UnityUtils.checkQualityLevelLessOrEqual("Fast"));
        Assert.Empty(EngineHost.Log);

        // An unknown name makes MoreOrEqual return true and LessOrEqual return false, and each
        // call adds one log line.
        Assert.True(UnityUtils.checkQualityLevelMoreOrEqual("Ultra"));
        Assert.False(UnityUtils.checkQualityLevelLessOrEqual("Ultra"));
        Assert.Equal(new[] { "Quality level doesn't exist!", "Quality level doesn't exist!" }, EngineHost.Log);
    }

    [Fact]
    public void RectHelpersColourHexAndMinMove()
    {
        Rect r = new Rect(0, 0, 100, 100);
        // Scaling by 0.5 keeps the centre: the 100-wide rect becomes 50 wide at x = (100 - 50) / 2
        // = 25.
        Assert.Equal(new Rect(25, 25, 50, 50), UnityUtils.scaleRect(r, 0.5f));
        // Each side moves out by the amount given, so the width grows by 2 × 10 = 120 and the
        // height by 2 × 5 = 110.
        Assert.Equal(new Rect(-10, -5, 120, 110), UnityUtils.expandRect(r, 10, 5));
        Assert.Equal(new Rect(10, 5, 100, 100), UnityUtils.moveRect(r, 10, 5));
        Assert.Equal(new Rect(0, 0, 110, 105), UnityUtils.sizeRect(r, 10, 5));
        Assert.Equal(new Rect(50, 100, 150, 200), UnityUtils.LerpRect(r, new Rect(100, 200, 200, 300), 0.5f));
        // Scale (2, 0.5) then translate by 5 turns the rect into x 5, width 200, height 50.
        Assert.Equal(new Rect(5, 0, 200, 50), UnityUtils.transformRect(r, Matrix4x4.TRS(new Vector3(5, 0, 0), Quaternion.identity, new Vector3(2, 0.5f, 1))));

        // The alpha of 128 is dropped here and appended as "80" by ColorAlphaToHex.
        Assert.Equal("#FF1000", UnityUtils.ColorToHex(new Color32(255, 16, 0, 128)));
        Assert.Equal("#FF100080", UnityUtils.ColorAlphaToHex(new Color32(255, 16, 0, 128)));
        // The uint is read as RRGGBBAA.
        Assert.Equal(new Color32(255, 1, 2, 128), UnityUtils.hexToColor32(0xff010280));

        // The result takes the first argument's sign and the smaller magnitude: -3 with 2 gives
        // -2, and 4 with 1 gives 1.
        Assert.Equal(-3f, UnityUtils.minMove(-3, 5));
        Assert.Equal(-2f, UnityUtils.minMove(-3, 2));
        Assert.Equal(1f, UnityUtils.minMove(4, 1));
    }

    [Fact]
    public void Base64AndItsPathSafeFormRoundTripWithSlashesReplaced()
    {
        // The expected text matches UTF-8, where é takes two bytes.
        Assert.Equal("aMOpbGxv", UnityUtils.Base64Encode("héllo"));
        Assert.Equal("héllo", UnityUtils.Base64Decode("aMOpbGxv"));

        // "???" encodes to "Pz8/" and ">>>" to "Pj4+": only '/' is replaced.
        Assert.Equal("Pz8/", UnityUtils.Base64Encode("???"));
        Assert.Equal("Pz8-", UnityUtils.Base64SeumEncode("???"));
        Assert.Equal("???", UnityUtils.Base64SeumDecode("Pz8-"));
        Assert.Equal("Pj4+", UnityUtils.Base64SeumEncode(">>>"));
        Assert.Equal(">>>", UnityUtils.Base64SeumDecode("Pj4+"));
    }

    [Fact]
    public void BroadcastAllReachesEveryActiveObjectOnce()
    {
        EngineHost.Reset();
        Receiver root = new GameObject("root").AddComponent<Receiver>();
        Receiver child = new GameObject("child").AddComponent<Receiver>();
        child.transform.SetParent(root.transform);
        Receiver grandchild = new GameObject("grandchild").AddComponent<Receiver>();
        grandchild.transform.SetParent(child.transform);
        Receiver hidden = new GameObject("hidden").AddComponent<Receiver>();
        hidden.gameObject.SetActive(false);

        UnityUtils.BroadcastAll("Hint", "now");

        // The inactive object gets no call, and each object in the chain is called exactly once.
        Assert.Equal((1, 1, 1, 0), (root.calls, child.calls, grandchild.calls, hidden.calls));
        Assert.Equal("now", grandchild.message);
    }
}
