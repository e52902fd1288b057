using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the host's part for one level. `dotnet run --project example -- &lt;level id&gt;`
/// builds that level's scene and the GameUI scene (SceneBuilder), runs frames at 1/60 s for a few
/// seconds of game time, and prints what the game showed: the level name, the cameras it moved
/// to and the open quests. No id, or an id without a scene (LevelTables), prints the usage and
/// exits with 1.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1 || !int.TryParse(args[0], out int levelId) || !LevelTables.levels.ContainsKey(levelId)) {
            Console.WriteLine("usage: dotnet run --project example -- <level id>");
            Console.WriteLine("level ids: " + string.Join(", ", LevelTables.levels.Keys));
            return 1;
        }

        EngineHost.EchoLog = false;
        SceneBuilder.load(levelId);
        EngineHost.Run(4f);

        Console.WriteLine("Level name: " + InGameUI.levelName.text);
        foreach (string line in EngineHost.Log.Where(l => l.StartsWith("Moving to: "))) {
            Console.WriteLine(line);
        }
        Console.WriteLine("Open quests: " + string.Join(", ", LevelBase.openQuests));
        return 0;
    }
}
