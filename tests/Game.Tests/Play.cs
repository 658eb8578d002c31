// Drives the example as a player does: boots it, runs typed commands and reads what it printed.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Boots the example with no saved settings and the main menu loaded.</summary>
    public static void Boot()
    {
        if (File.Exists("PlayerPrefs.json")) File.Delete("PlayerPrefs.json");
        PlayerPrefs.DeleteAll();
        Program.Boot();
        Host.Frames(2);
    }

    /// <summary>Runs the command lines and returns all that they printed.</summary>
    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            foreach (var line in lines) Program.Execute(line);
        }
        finally { Console.SetOut(previous); }
        return output.ToString();
    }

    public static GameObject Find(string name) => Host.FindAny(name);
    public static T Part<T>(string name) => Find(name).GetComponent<T>();
    public static bool Shown(string name) => Find(name).activeInHierarchy;

    /// <summary>One frame of mouse movement (the view turns by twice the values, in degrees).</summary>
    public static string Look(float x, float y) =>
        Run($"axis Mouse X {x.ToString(System.Globalization.CultureInfo.InvariantCulture)}", $"axis Mouse Y {y.ToString(System.Globalization.CultureInfo.InvariantCulture)}", "frames 1", "axis Mouse X 0", "axis Mouse Y 0");

    public static string Hold(string key, int frames = 5, int after = 5) =>
        Run($"press {key}", $"frames {frames}", $"release {key}", $"frames {after}");
}
