/*
 * Serializable name with a list of property strings, both empty by default.
 */
using System;

[Serializable]
public class Tag
{
    public string name = string.Empty;
    public string[] properties = new string[] { };
}
