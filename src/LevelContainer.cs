using UnityEngine;

/// <summary>
/// Sits on the level's root object (tagged Level): which level this scene is and the data of its
/// placed objects.
/// </summary>
public class LevelContainer : MonoBehaviour
{
    public int levelId;
    public LevelData levelData;
}
