/*
 * Shared serializable data types and enums for spheres, placed level objects, interaction events,
 * finger states and camera modes, with no behaviour of their own.
 */
using UnityEngine;
using System;

/// <summary>
/// System.Serializable lets Unity save these fields and show them in the inspector.
/// </summary>
[System.Serializable]
public struct Sphere {
    public Vector3 position;
    public float radius;
}

[System.Serializable]
public struct LevelObject {
    public string originalName;
    public string instance;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
}


public enum InteractionEventType { Drag, DragEnd, Up, Update }


public enum FingerState { Down, Up, Moving, None }

public enum CameraType { Fixed, LookX50, LookX100, LookX200, LookYP40, LookX360, LookCraneHorizontal, LookCraneFree, LookX180, LookY180 }
