using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A level comes up through the scene builder: its first camera is pushed and reached, its name
/// shown and its quests open.
/// </summary>
public class StartTests
{
    [Fact]
    public void LevelFiveComesUp()
    {
        SceneBuilder.reset();
        EngineHost.EchoLog = false;
        SceneBuilder.load(5);
        EngineHost.Run(5f);

        Assert.Contains("Moving to: camMain", EngineHost.Log);
        Assert.Equal("camMain", CameraControls.cameraStack.Last().reference.name);
        Vector3 reached = SceneBuilder.mainCamera.transform.position - LevelBase5.camMain.gameObject.transform.position;
        Assert.True(reached.magnitude < 0.1f, "camera is " + reached.magnitude + " from camMain");
        Assert.Equal("5.", InGameUI.levelName.text);
        Assert.Contains("OpenBridge", LevelBase.openQuests);
    }

    [Fact]
    public void LevelOneHundredTwoAfterAnotherLevelHasNoQuestsAndNoMovementSounds()
    {
        Play.start(5);
        Play.start(102);
        Assert.Empty(LevelBase.openQuests);
        Assert.Null(LevelBase.movementSounds);
    }
}
