using System;

/// <summary>
/// The start: does the host's part for one level (builds its scene and the GameUI scene, runs frames).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("usage: dotnet run --project example -- <level id>");
        return 1;
    }
}
