using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's texts, read from the key=value table in Resources/Localization.txt.
/// </summary>
public static class Localization
{
    private const string TABLE = "Localization";

    private static Dictionary<string, string> dictionary;

    /// <summary>
    /// The text stored under key; a key missing from the table is returned as it is.
    /// </summary>
    public static string lookupInDictionary(string key)
    {
        if (dictionary == null)
        {
            load();
        }

        string value;
        return dictionary.TryGetValue(key, out value) ? value : key;
    }

    /// <summary>
    /// Puts each %key% in text in place of its entry, e.g. "%currentCoins%: 3".
    /// </summary>
    public static string translate(string text)
    {
        return Regex.Replace(text, "%([^%]+)%", match => lookupInDictionary(match.Groups[1].Value));
    }

    /// <summary>
    /// One entry a line, split at the first '='; lines without one are skipped.
    /// </summary>
    private static void load()
    {
        dictionary = new Dictionary<string, string>();
        string table = Resources.Load<TextAsset>(TABLE).text;
        foreach (string line in table.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
            {
                dictionary[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
            }
        }
    }
}
