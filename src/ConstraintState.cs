using UnityEngine;

/**
 * The state that LevelBase's rules move: one value that CameraControls shows
 * through the element's frames or axis whenever displayed differs from current.
 */
public class ConstraintState
{
    /// <summary>
    /// The live value, kept within min..max by the repeat mode (0..1 unless a level narrows it).
    /// </summary>
    public float current;
    /// <summary>
    /// The value last shown; CameraControls copies current into it when it writes the transform.
    /// </summary>
    public float displayed;
    /// <summary>
    /// The value a drag started from; stateOffset adds to it and commits the result on release.
    /// </summary>
    public float commited;
    /// <summary>
    /// A level's own goal for current; LevelBase leaves it to the level scripts.
    /// </summary>
    public float target;
    public float min = 0f;
    public float max = 1f;

    public RepeatMode repeatMode = RepeatMode.Clamp;
}
