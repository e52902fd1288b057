using UnityEngine;

/// <summary>
/// The frame shown around the view while an action camera runs.
/// </summary>
public class ActionCameraFrame : MonoBehaviour
{
    /// <summary>
    /// How far the frame is shown, 0 to 1; CameraControls sets it to the frame's alpha.
    /// </summary>
    public float extent;
}
