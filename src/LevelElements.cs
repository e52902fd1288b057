using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

/// <summary>
/// Registers a LevelBaseN's elements from its static fields, for its initLevel.
/// </summary>
public static class LevelElements
{
    /// <summary>
    /// Each Element field is registered under its own name. Each Element[] field named
    /// &lt;prefix&gt;List gets the scene's &lt;prefix&gt;1, &lt;prefix&gt;2, … in number order: every
    /// instance in the level container's data named &lt;prefix&gt; and a number. A member that is
    /// also a field of its own shares that field's element, so no object is registered twice.
    /// </summary>
    public static void register(Type levelBase)
    {
        FieldInfo[] fields = levelBase.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
        Dictionary<string, Element> registered = new Dictionary<string, Element>();

        foreach (FieldInfo field in fields)
        {
            if (field.FieldType == typeof(Element))
            {
                Element element = CameraControls.registerElement(field.Name);
                registered[field.Name] = element;
                field.SetValue(null, element);
            }
        }

        foreach (FieldInfo field in fields)
        {
            if (field.FieldType == typeof(Element[]) && field.Name.EndsWith("List"))
            {
                string prefix = field.Name.Substring(0, field.Name.Length - "List".Length);
                List<string> names = listMembers(prefix);
                Element[] list = new Element[names.Count];
                for (int i = 0; i < list.Length; i++)
                {
                    Element element;
                    list[i] = registered.TryGetValue(names[i], out element) ? element : CameraControls.registerElement(names[i]);
                }
                field.SetValue(null, list);
            }
        }
    }

    /// <summary>
    /// The names &lt;prefix&gt;&lt;number&gt; among the level's instances, ordered by number; named
    /// the way registerElement matches them ("parent.identifier", or the identifier alone).
    /// </summary>
    private static List<string> listMembers(string prefix)
    {
        Regex member = new Regex("^" + Regex.Escape(prefix) + "([0-9]+)$");
        SortedDictionary<int, string> names = new SortedDictionary<int, string>();
        foreach (Instance instance in CameraControls.levelContainer.levelData.instances)
        {
            string name = instance.parent == string.Empty ? instance.identifier : instance.parent + "." + instance.identifier;
            Match match = member.Match(name);
            if (match.Success)
            {
                names[int.Parse(match.Groups[1].Value)] = name;
            }
        }
        return new List<string>(names.Values);
    }
}
