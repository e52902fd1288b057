/*
 * Serializable record of object frames, integer groups, name, identifier, parent and tags, with
 * empty defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class Instance
{
    public ObjectFrame[] frames;
    public int[] groups;
    public string originalName = string.Empty;
    public string identifier = string.Empty;
    public string parent = string.Empty;
    public Tag[] tags = new Tag[] { };
}
