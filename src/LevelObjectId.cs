using UnityEngine;

/// <summary>
/// Marks a level object that a walkthrough replays; WalkthroughSystem collects them in hierarchy
/// order.
/// </summary>
public class LevelObjectId : MonoBehaviour
{
}
