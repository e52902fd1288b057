/*
 * Pairs two Element cameras with one Sound; both times stay 0 until assigned.
 */
using UnityEngine;

public class CameraPairSound
{
    public Element camera1;
    public Element camera2;
    public Sound sound;
    public float stoppedTime;
    public float startedTime;

    public CameraPairSound(Element camera1, Element camera2, Sound sound)
    {
        this.camera1 = camera1;
        this.camera2 = camera2;
        this.sound = sound;
    }
}
