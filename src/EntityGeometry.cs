/*
 * Serializable Entity that adds a list of top-edge points, empty by default.
 */
using System;
using UnityEngine;

[Serializable]
public class EntityGeometry : Entity
{
    public Vector3[] topEdges = new Vector3[] { };
}
