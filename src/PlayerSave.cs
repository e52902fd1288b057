using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The player's progress and settings, kept in one file under Application.persistentDataPath.
/// </summary>
[Serializable]
public class PlayerSave
{
    /// <summary>
    /// Level ids run from 1 to 102 (102 is the last id the game loads); entry id - 1 belongs to
    /// level id.
    /// </summary>
    private const int LEVEL_IDS = 102;
    private const string FILE_NAME = "save.dat";

    public static PlayerSave current;

    /// <summary>
    /// Bit n - 1 marks note n of the level as collected.
    /// </summary>
    public byte[] notesCollected = new byte[LEVEL_IDS];
    /// <summary>
    /// 1 once the level has been finished.
    /// </summary>
    public byte[] levelFinished = new byte[LEVEL_IDS];
    public bool musicEnabled = true;
    public bool soundEnabled = true;
    public bool showAds = true;
    public int coins = 0;
    public byte[] unlockedPages = new byte[3];

    private static string path()
    {
        return Path.Combine(Application.persistentDataPath, FILE_NAME);
    }

    /// <summary>
    /// Loads the save, or starts a new one when there is no file. Calls after the first keep the
    /// save already loaded.
    /// </summary>
    public static void init()
    {
        if (current != null)
        {
            return;
        }

        if (File.Exists(path()))
        {
            using (Stream stream = File.OpenRead(path()))
            {
                current = (PlayerSave)new BinaryFormatter().Deserialize(stream);
            }
        }
        else
        {
            current = new PlayerSave();
        }
    }

    public static void flush()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        using (Stream stream = File.Create(path()))
        {
            new BinaryFormatter().Serialize(stream, current);
        }
    }
}
