using UnityEngine;

/// <summary>
/// The local pose of an item shown in an inventory slot.
/// </summary>
public class ItemTransformOffset
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;

    public ItemTransformOffset(Vector3 position, Quaternion rotation, Vector3 scale)
    {
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    /// <summary>
    /// Rotation is given as Euler angles in degrees and scale is uniform on all three axes.
    /// </summary>
    public ItemTransformOffset(float x, float y, float z, float rotX, float rotY, float rotZ, float scale)
    {
        position = new Vector3(x, y, z);
        rotation = Quaternion.Euler(rotX, rotY, rotZ);
        this.scale = Vector3.one * scale;
    }
}
