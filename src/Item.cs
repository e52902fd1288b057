/*
 * Holds an item's object, pickup time, bounding sphere and original transform; itemId defaults to
 * -1.
 */
using UnityEngine;

public class Item
{
    public int itemId = -1;
    public GameObject gameObject;
    public float pickupTimestamp;
    public BoundingSphere boundingSphere;
    public Vector3 originalPosition;
    public Quaternion originalRotation;
    public Vector3 originalScale;
}
