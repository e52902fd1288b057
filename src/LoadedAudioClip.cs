using UnityEngine;

/// <summary>
/// A clip loaded from Resources with the volume it was imported at; AudioPlayer scales its play
/// volume by importVolume.
/// </summary>
public class LoadedAudioClip
{
    public AudioClip clip;
    public float importVolume;
}
