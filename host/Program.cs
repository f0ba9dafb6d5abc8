// Starts the game as Unity's player would, then reads one command a line from standard input.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Sets the save paths, builds the host and feeds it standard input until end of input or quit.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The default prefs file sits beside the executable.
        string prefs = Path.Combine(AppContext.BaseDirectory, "player.prefs");
        bool slideShow = false;
        string analyticsUrl = null;
        // Flags that take a value consume the next argument with ++i. Unknown arguments are
        // ignored.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs") prefs = args[++i];
            else if (args[i] == "--slideshow") slideShow = true;
            else if (args[i] == "--analytics-url") analyticsUrl = args[++i];
        }
        PlayerPrefs.path = prefs;
        // Analytics settings follow the prefs path, so one --prefs moves both files.
        Firebase.Analytics.FirebaseAnalytics.settingsPath = prefs + ".analytics";
        GameHost host = new GameHost(slideShow);
        // This runs after the constructor's first frame, so that frame used the scene's default
        // URL.
        if (analyticsUrl != null) host.scene.analyticsProcessor.analyticsUrl = analyticsUrl;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Echoes piped commands so the output reads as a transcript.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!host.Execute(line)) break;
        }
    }
}
