// The player's part: runs frames, passes touches, keys, button clicks and focus changes on to the
// scene's scripts, and prints what the screen shows.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into simulated touches, keys, clicks and focus events on one built Scene.
/// Apart from show and quit, each command steps one or more frames with Runtime.Step, so scripts
/// can react before the next command.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Public so Program can change the analytics processor's URL after the constructor has already
    /// run its first frame.
    /// </summary>
    public readonly Scene scene;

    public GameHost(bool slideShowMode = false)
    {
        // Runtime.NewScene runs before Scene.Build and Runtime.StartScene after it, so every
        // object the scene creates is made between these two calls.
        Runtime.NewScene();
        scene = Scene.Build(slideShowMode);
        Runtime.StartScene();
        // No input reaches the scripts before the first frame.
        Runtime.Step();
    }

    // Runs one command line; false once the player quits.
    public bool Execute(string line)
    {
        // Words are split on single spaces and empty entries are dropped, so extra spaces between
        // arguments do no harm, but tabs do not separate words. Blank lines and lines starting
        // with '#' return true without doing anything.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        // The first word starts at index 0 of the trimmed line, so cutting its length leaves the
        // arguments with their inner spaces intact. For example, "tap Score Badge" gives rest =
        // "Score Badge".
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // With no argument, words[1] throws, and the exception leaves Execute.
                Runtime.Run(Number(words[1]));
                break;
            case "tap":
                // Coordinates are used only when there are at least three words and the first
                // argument parses as a float. "tap 540 960" taps that pixel, while "tap Score
                // Badge" fails the parse and looks the name up instead.
                Vector2? at = words.Length > 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    ? new Vector2(x, Number(words[2]))
                    : ScreenPoint(rest);
                // ScreenPoint has already printed why, so no touch is sent.
                if (at == null) break;
                // Each phase goes through Touch, which steps one frame, so a tap spans two frames,
                // both with a zero delta.
                Touch(at.Value, Vector2.zero, TouchPhase.Began);
                Touch(at.Value, Vector2.zero, TouchPhase.Ended);
                break;
            case "drag":
                // The last word is the horizontal distance and every word between is the name.
                // "drag Letter A 200" drags "Letter A" by 200 pixels.
                Drag(string.Join(" ", words.Skip(1).Take(words.Length - 2)), Number(words[words.Length - 1]));
                break;
            case "key":
                // The key name must match a KeyCode member exactly, for example "key Space".
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Runtime.Step();
                break;
            case "click":
                // A button's handler that throws is logged and play goes on, as in Unity.
                try
                {
                    // A click is handled within a frame, after that frame's pending Starts.
                    Runtime.StartPending();
                    // Only words[1] is passed on, so button names are single words.
                    Click(words[1]);
                }
                catch (Exception e)
                {
                    // The exception is reported, not rethrown, so the Step after the try still
                    // runs and the frame completes.
                    Runtime.Report(e);
                }
                Runtime.Step();
                break;
            case "focus":
                // The argument must be "true" or "false"; bool.Parse ignores case.
                Runtime.Broadcast("OnApplicationFocus", bool.Parse(words[1]));
                Runtime.Step();
                break;
            case "app-pause":
                Runtime.Broadcast("OnApplicationPause", bool.Parse(words[1]));
                Runtime.Step();
                break;
            case "post":
                // rest keeps the CSV text with its spaces, unlike words.
                Post(rest);
                break;
            case "show":
                // Show's lines already end in '\n', so nothing is added. An empty screen prints
                // nothing.
                Console.Write(Show());
                break;
            case "quit":
                // Returning false makes Program stop reading input.
                return false;
            default:
                // The command is ignored and reading goes on.
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    // As a caller in the game would, then frames until the upload has ended (or 40 s have passed).
    void Post(string csv)
    {
        scene.analyticsProcessor.PostData(csv);
        Stopwatch clock = Stopwatch.StartNew();
        // The loop never starts if PostData leaves no coroutine running. Each pass sleeps 16 ms
        // before stepping, so about 2500 frames at most run before the 40 s stopwatch cuts it off.
        while (Runtime.HasCoroutines(scene.analyticsProcessor) && clock.Elapsed.TotalSeconds < 40)
        {
            Thread.Sleep(16);
            Runtime.Step();
        }
    }

    static float Number(string word)
    {
        // Invariant culture makes "0.5" mean one half on every system locale. Text that is not a
        // number throws FormatException.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Touch(Vector2 at, Vector2 delta, TouchPhase phase)
    {
        // The touch is set and then one frame runs, so each phase is seen in its own frame.
        Input.SetTouch(at, delta, phase);
        Runtime.Step();
    }

    // Where the object named is on screen; null, with a line printed, if it isn't shown.
    static Vector2? ScreenPoint(string name)
    {
        // Only an exact name on an object active in the hierarchy counts, so inactive templates
        // with the same name are skipped.
        GameObject target = Runtime.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        if (target == null) Console.WriteLine("not on screen: " + name);
        // WorldToScreenPoint returns a Vector3; the conversion to Vector2 drops its depth.
        return target == null ? null : Camera.main.WorldToScreenPoint(target.transform.position);
    }

    void Drag(string name, float dx)
    {
        // For dx = 200: Began at the start, then five Moved touches at +40, +80, +120, +160 and
        // +200, each with delta 40, then Ended at +200. That is seven frames in all.
        const int steps = 5;
        Vector2? shown = ScreenPoint(name);
        if (shown == null) return;
        Vector2 at = shown.Value;
        Touch(at, Vector2.zero, TouchPhase.Began);
        for (int i = 1; i <= steps; i++)
        {
            Touch(at + new Vector2(dx * i / steps, 0), new Vector2(dx / steps, 0), TouchPhase.Moved);
        }
        Touch(at + new Vector2(dx, 0), Vector2.zero, TouchPhase.Ended);
    }

    // What each button's OnClick list does in the scene.
    void Click(string button)
    {
        // These cases call the scene's scripts directly, because no real UI event system
        // dispatches the clicks.
        switch (button)
        {
            case "play":
                scene.ui.mainMenu.gameObject.SetActive(false);
                scene.ui.gameOverUI.gameObject.SetActive(false);
                scene.gameManager.NewGame();
                break;
            case "pause":
                scene.gameManager.SetPauseActive(true);
                break;
            case "resume":
                scene.ui.pauseMenu.gameObject.SetActive(false);
                scene.gameManager.SetPauseActive(false);
                break;
            case "menu":
                scene.ui.pauseMenu.gameObject.SetActive(false);
                scene.ui.gameOverUI.gameObject.SetActive(false);
                scene.gameManager.SetMenuActive(true);
                break;
            case "stats":
                scene.statsPanel.SetActive(true);
                break;
            case "close-stats":
                scene.statsPanel.SetActive(false);
                break;
            case "continue":
                scene.levelManager.ContinueAfterLevelTypeChange();
                break;
            case "reward":
                // The announcer is hidden first, then the level manager is asked to continue.
                scene.announcer.Hide();
                scene.levelManager.ContinueAfterRewardPopup();
                break;
            case "sound":
                // Changing isOn rather than calling SetSoundEnabled lets the listeners added in
                // Scene run, as a real toggle click would.
                scene.soundToggle.isOn = !scene.soundToggle.isOn;
                break;
            case "data":
                scene.dataToggle.isOn = !scene.dataToggle.isOn;
                break;
            case "reset":
                scene.gameManager.ResetPlayerPreferences();
                break;
            default:
                // "slot3" calls slots[3]; valid indices are 0 to 6. "slotx" throws FormatException
                // and "slot7" throws IndexOutOfRangeException, and both are reported by the click
                // case's catch.
                if (button.StartsWith("slot")) scene.slots[int.Parse(button.Substring(4))].OnClick();
                else Console.WriteLine("unknown button: " + button);
                break;
        }
    }

    // Each active object that draws something, indented under its parent.
    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        // Only active roots are walked. The Prefabs root is inactive, so templates never print.
        foreach (GameObject root in Runtime.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy))
        {
            Show(root.transform, 0, screen);
        }
        return screen.ToString();
    }

    /// <summary>
    /// Returns whether anything was written. Children go into a separate builder first, so a parent
    /// with nothing of its own is written only when some descendant drew; otherwise the whole
    /// branch is dropped. Each depth level indents by two spaces.
    /// </summary>
    static bool Show(Transform t, int depth, StringBuilder screen)
    {
        StringBuilder below = new StringBuilder();
        bool drawn = false;
        foreach (Transform child in t)
        {
            if (child.gameObject.activeInHierarchy) drawn |= Show(child, depth + 1, below);
        }
        string own = Describe(t.gameObject);
        // For example, the "Game" object holds only scripts and has no children, so it is left
        // out.
        if (own.Length == 0 && !drawn) return false;
        screen.Append(new string(' ', depth * 2)).Append(t.name).Append(own).Append('\n').Append(below);
        return true;
    }

    static string Describe(GameObject g)
    {
        StringBuilder d = new StringBuilder();
        Text text = g.GetComponent<Text>();
        // Newlines are escaped to keep one object per line. The size is printed only when it
        // differs from 14.
        if (text != null && text.enabled) d.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"" + (text.fontSize != 14 ? " size=" + text.fontSize : "") + " color=" + text.color);
        Image image = g.GetComponent<Image>();
        // The fill is printed only when it is not 1, with up to two decimals: 0.333 prints as
        // "fill=0.33", and the empty combo bars print "fill=0".
        if (image != null && image.enabled) d.Append(" image=" + (image.sprite == null ? "none" : image.sprite.name) + " color=" + image.color + (image.fillAmount != 1 ? " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""));
        Renderer renderer = g.GetComponent<Renderer>();
        if (renderer != null && renderer.sharedMaterial != null)
        {
            // A material with a _MainTex texture prints the texture's name; otherwise it prints
            // the material colour.
            Texture texture = renderer.sharedMaterial.GetTexture("_MainTex");
            d.Append(" material=" + renderer.sharedMaterial.name + (texture != null ? " texture=" + texture.name : " color=" + renderer.sharedMaterial.color));
        }
        Camera camera = g.GetComponent<Camera>();
        if (camera != null) d.Append(" background=" + camera.backgroundColor);
        ParticleSystem particles = g.GetComponent<ParticleSystem>();
        if (particles != null && particles.isPlaying) d.Append(" particles playing");
        RotatorData rotator = g.GetComponent<RotatorData>();
        if (rotator != null) d.Append(" rotation=" + rotator.rotation);
        // Angles are added only to objects that already describe something, or to any object with
        // a SolutionCubeRotator. Those print angles even at zero, so the Cube and the Solution
        // Pivot always appear.
        if (d.Length > 0 || g.GetComponent<SolutionCubeRotator>() != null)
        {
            if (g.transform.localEulerAngles != Vector3.zero || g.GetComponent<SolutionCubeRotator>() != null) d.Append(" angles=" + g.transform.localEulerAngles);
        }
        return d.ToString();
    }
}
