using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the game in the host's scene: no objects, static handlers or prefs of another
// test; prefs given are what a returning player would have saved.
public class Play : IDisposable
{
    public readonly GameHost host;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    int read;

    public Play(int seed = 1, bool slideShow = false, params (string key, int value)[] prefs)
    {
        foreach (Type type in new[] { typeof(GameManager), typeof(Firebase.FirebaseApp) }.SelectMany(t => t.Assembly.GetTypes()))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))) f.SetValue(null, null);
            }
        }
        // Firebase keeps a saved opt-out of collection across runs, as the prefs keep AnalyticsEnabled.
        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(!prefs.Contains(("AnalyticsEnabled", 0)));
        PlayerPrefs.path = null;
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        Console.SetOut(output);
        host = new GameHost(slideShow);
        UnityEngine.Random.InitState(seed);
    }

    public Scene scene
    {
        get { return host.scene; }
    }

    // Runs the command lines and returns what was printed meanwhile.
    public string Do(params string[] lines)
    {
        foreach (string line in lines) host.Execute(line);
        string all = output.ToString();
        string fresh = all.Substring(read);
        read = all.Length;
        return fresh;
    }

    public static GameObject Find(string name)
    {
        return Runtime.Objects.First(g => g.name == name && g.activeInHierarchy);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.Empty(Runtime.exceptions);
    }
}
