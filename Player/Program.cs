/*
 * Each non-blank typed line is echoed with "> ", split into words and handed to Run, where the
 * first word picks the command. Commands aimed at an object resolve it with Find and its screen
 * centre with At. Engine frames advance for BootSeconds before the first read and for
 * SettleSeconds after each command. The loop ends at end of input or once a quit is requested.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part of a player run and no more, headless, on the engine stand-in.
/// Creates the boot object holding AppBoot (or opens the scene named as argument), runs the game's
/// [RuntimeInitializeOnLoadMethod] methods, then runs frames while it reads typed commands.
/// </summary>
public static class Program
{
    const float BootSeconds = 2f;
    const float SettleSeconds = 1f;

    public static int Main(string[] args)
    {
        // Both the default for new threads and the current thread's culture are set, so
        // float.Parse reads "0.5" as one half on any machine locale, including those that use a
        // comma as the decimal separator.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        if (args.Length > 0)
        {
            SceneManager.LoadScene(args[0], LoadSceneMode.Single);
        }
        else
        {
            new GameObject("AppBoot").AddComponent<AppBoot>();
        }
        // Only static methods of any visibility in AppBoot's assembly are found; each is invoked
        // with no arguments right here, after the scene or boot object exists, whatever load type
        // its attribute names.
        var methods = typeof(AppBoot).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null);
        foreach (var method in methods)
        {
            method.Invoke(null, null);
        }
        Engine.RunSeconds(BootSeconds);

        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            // Blank lines were skipped, so words[0] always exists, and repeated spaces give no
            // empty words: "tap  10  20" splits into three.
            Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (!Engine.quitRequested)
            {
                Engine.RunSeconds(SettleSeconds);
            }
        }
        if (!Engine.quitRequested)
        {
            Application.Quit();
        }
        return 0;
    }

    static void Run(string[] words)
    {
        // Empty when only the command word was typed; float.Parse throws on it, so "wait" alone
        // fails.
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "tap":
                // Takes screen coordinates as two numbers, e.g. "tap 100 200"; if they are
                // missing, reading words[2] throws.
                Engine.Tap(new Vector2(float.Parse(words[1]), float.Parse(words[2])));
                break;
            case "click":
                At(arg, Engine.Tap);
                break;
            case "down":
                At(arg, Engine.PointerDown);
                break;
            case "up":
                At(arg, Engine.PointerUp);
                break;
            case "scroll":
                // Sets only the vertical axis, where 0 is the bottom and 1 the top; an object
                // without a ScrollRect is ignored with no message.
                var scroll = Find(arg)?.GetComponent<ScrollRect>();
                if (scroll != null)
                {
                    scroll.verticalNormalizedPosition = float.Parse(words[2]);
                }
                break;
            case "key":
                // The word must be a KeyCode member name, e.g. "key Escape".
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                break;
            case "wait":
                Engine.RunSeconds(float.Parse(arg));
                break;
            case "pause":
            case "resume":
                Engine.ApplicationPause(words[0] == "pause");
                break;
            case "dialog":
                // Any word but "positive", or none, answers with the negative button.
                if (!Engine.AnswerDialog(arg == "positive"))
                {
                    Console.WriteLine("No dialog is open.");
                }
                break;
            case "screen":
                Console.Write(Engine.DescribeScreen());
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    static GameObject Find(string nameOrPath)
    {
        var go = Engine.FindActive(nameOrPath);
        if (go == null)
        {
            Console.WriteLine("No active object named " + nameOrPath);
        }
        return go;
    }

    static void At(string nameOrPath, Action<Vector2> action)
    {
        var go = Find(nameOrPath);
        // A null point with an object present means it is off screen; a missing object was already
        // reported by Find, so nothing more is printed.
        var point = go != null ? Engine.ScreenCenterOf(go) : null;
        if (point.HasValue)
        {
            action(point.Value);
        }
        else if (go != null)
        {
            Console.WriteLine(nameOrPath + " is not on screen");
        }
    }
}
