// The host's part of the engine: registers the scenes, loads MainMenu, then reads one command a
// line from standard input and ends at the end of input or when the game quits.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Runs each line as a command until Quit is requested or input ends. When input ends
        // first, Application.Quit is called.
        Boot();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            Execute(line);
        if (!Host.QuitRequested) Application.Quit();
    }

    /// <summary>Registers every scene and loads the main menu.</summary>
    public static void Boot()
    {
        // Cleared first so a second Boot starts from scratch.
        Host.Reset();
        Host.RegisterScene("MainMenu", MainMenuScene.Build);
        // The lambdas defer each build until its scene is loaded.
        Host.RegisterScene("Level1", () => LevelScene.Build(true));
        Host.RegisterScene("Level2", () => LevelScene.Build(false));
        Host.Start("MainMenu");
    }

    public static void Execute(string line)
    {
        // Only spaces split words, and repeated spaces give no empty words.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped before the echo and before RunStarts.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        Console.WriteLine("> " + line.Trim());
        // Runs before every command.
        Host.RunStarts();
        try
        {
            Run(words);
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            // Parse and lookup failures print "! message" and the loop goes on. Any other
            // exception type escapes Main.
            Console.WriteLine($"! {e.Message}");
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            // Thrown by Invoke in Send; the inner exception is logged.
            Debug.LogException(e.InnerException);
        }
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "frames": Host.Frames(int.Parse(w[1])); break;
            // Seconds at 60 frames each. For 0.5, 29.999 rounds up to 30, and for 0.51, 30.599
            // rounds up to 31. The -0.001 keeps float error above a whole count from adding a
            // frame.
            case "wait": Host.Frames((int)Math.Ceiling(Number(w[1]) * 60f - 0.001f)); break;
            case "press": Input.SetKey(Enum.Parse<KeyCode>(w[1], true), true); break;
            case "release": Input.SetKey(Enum.Parse<KeyCode>(w[1], true), false); break;
            // The last word is the value and every word between is the axis name, so "axis Mouse X
            // 0.5" sets "Mouse X" to 0.5.
            case "axis": Input.SetAxis(string.Join(" ", w[1..^1]), Number(w[^1])); break;
            case "click": Console.WriteLine(UIHost.Click(Named(w[1]))); break;
            // The value is every word after the object name, joined by single spaces.
            case "set": Console.WriteLine(UIHost.Set(Named(w[1]), string.Join(" ", w.Skip(2)))); break;
            case "send": Send(Named(w[1]), w[2], w.Skip(3).ToArray()); break;
            case "show": Host.Show(); break;
            default: Console.WriteLine($"! unknown command {w[0]}"); break;
        }
    }

    /// <summary>
    /// Invariant culture reads "0.5" the same whatever the system locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Named(string name) => Host.FindAny(name) ?? throw new ArgumentException($"no object named {name}");

    /// <summary>
    /// SendMessage as a scene's event wiring calls it, each argument read as the method's parameter
    /// type; a method of two parameters is called directly, as a wired event would.
    /// </summary>
    static void Send(GameObject target, string method, string[] arguments)
    {
        // Takes the first method across the object's components whose name and parameter count
        // match, public or not.
        var found = target.GetComponents<MonoBehaviour>()
            .SelectMany(c => c.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Where(m => m.Name == method && m.GetParameters().Length == arguments.Length).Select(m => (c, m)))
            .FirstOrDefault();
        // With no match, the message is sent with no argument.
        if (found.m == null) { target.SendMessage(method); return; }
        var values = found.m.GetParameters().Select((p, i) => Read(arguments[i], p.ParameterType)).ToArray();
        // With zero or one argument, it goes through SendMessage, passing null when there is none.
        if (values.Length <= 1) target.SendMessage(method, values.FirstOrDefault());
        else found.m.Invoke(found.c, values);
    }

    /// <summary>
    /// Enums are parsed case-insensitively. A GameObject parameter gets the named object, and other
    /// engine object types get that object's component of the type. Everything else goes through
    /// Convert.ChangeType with invariant culture.
    /// </summary>
    static object Read(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text, true)
        : typeof(UnityEngine.Object).IsAssignableFrom(type) ? (type == typeof(GameObject) ? Named(text) : (object)Named(text).GetComponent(type))
        : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
}
