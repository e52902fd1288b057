using System;

/// <summary>
/// The serialized data of a level: one Instance per placed object.
/// </summary>
[Serializable]
public class LevelData
{
    public Instance[] instances;
}
