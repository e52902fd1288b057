/*
 * Serializable base data that holds a name, empty by default.
 */
using System;
using UnityEngine;

[Serializable]
public class Entity
{
    public string originalName = string.Empty;
}
