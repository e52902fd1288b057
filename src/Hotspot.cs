/*
 * Holds the position and radius passed to its constructor.
 */
using UnityEngine;

public class Hotspot
{
    public float position;
    public float radius;

    public Hotspot(float position, float radius)
    {
        this.position = position;
        this.radius = radius;
    }
}
