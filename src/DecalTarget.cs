/*
 * Marks an object as a decal target and stores the last collection pass that picked it up.
 */
using UnityEngine;

public class DecalTarget : MonoBehaviour
{
    public uint collectionAlgorithmMarker;
}
