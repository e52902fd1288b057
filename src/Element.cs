/*
 * Holds per-object state as public fields: rotation state, camera limits, timers, laser links,
 * sounds and flags. It extends ConstraintState and keeps a second ConstraintState in
 * stateRotation.
 */
using UnityEngine;

/**
 * This class handles the behaviour of the gameobject scripted
 * and all scripted childs.
 */ 
public class Element : ConstraintState
{
    public string forwardId = string.Empty;    
    public GameObject gameObject;
    public Instance instance;

    public ConstraintState stateRotation;

    public Vector3 axis;
    public Quaternion originalLocalRotation;

    public CameraType cameraType;
    public string name = string.Empty;

    public float stamp = -1f;
    public float direction = 1f;

    /// <summary>
    /// The infinite defaults leave each camera bound open until a finite value is set.
    /// </summary>
    public float cameraMinX = float.NegativeInfinity;
    public float cameraMaxX = float.PositiveInfinity;
    public float cameraMinY = float.NegativeInfinity;
    public float cameraMaxY = float.PositiveInfinity;
    public float currentAtStamp;
    public float delay;
    public float animateMaterialTo;
    public float slideStoppedTime = -1f;
    public float slideStartedTime = -1f;
    public float laserMaxLength;

    public Element laserHit;
    public GameObject laserHitEffect;
    public Element cameraCrane;

    // Sounds //
    public Sound soundSlide;
    /// <summary>
    /// Each Sound needs its source assigned, for example by AudioPlayer.create3DSource, before
    /// AudioPlayer.play can use it.
    /// </summary>
    public Sound soundActivate;
    public Sound soundLoop;
    public Sound soundHotspot;
    public Sound soundGrab;
    public Sound soundRelease;
    public Sound soundCustom;

    public bool focused;
    public bool hit;
    public bool usable;
    public bool visible;
    public bool breakable;
    public bool dragPriority;
    public bool invalidateLaser;

}
