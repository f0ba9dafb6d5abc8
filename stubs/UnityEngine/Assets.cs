// Unity engine stand-in: placeholder art (no renderer is rebuilt), materials, the animator with its
// clips and events, audio that prints what it plays, player prefs in a file, resources loaded from
// Resources/ beside the game's binary, and JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string name, string text)
        {
            this.name = name;
            this.text = text;
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(string name)
        {
            this.name = name;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : new Color(0, 0, 0, 0); }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
    }

    public class Renderer : Component
    {
        Material shared;
        bool ownCopy;

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; ownCopy = false; }
        }

        // The first read gives this renderer its own copy, as in Unity.
        public Material material
        {
            get
            {
                if (!ownCopy && shared != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    ownCopy = true;
                }
                return shared;
            }
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimationClip(string name, float length, bool loop = false)
        {
            this.name = name;
            this.length = length;
            this.loop = loop;
        }

        // An event at the clip's end, calling a method on the animator's game object.
        public AnimationClip Event(string functionName)
        {
            events.Add(new AnimationEvent { time = length, functionName = functionName });
            return this;
        }
    }

    // A trigger plays the clip of the same name; Play starts a state at once. Events fire as the
    // clip's time passes them.
    public class Animator : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public string state = "";
        float clipTime;
        bool playing;

        /// <summary>
        /// An unknown trigger name is silently ignored here, while Unity logs a warning that the
        /// parameter does not exist.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (clips.Any(c => c.name == name)) Play(name, -1, 0);
        }

        /// <summary>
        /// The layer argument is ignored here, so the state is found by name alone; Unity looks
        /// only in the given layer unless it is -1.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            state = stateName;
            AnimationClip clip = Clip();
            clipTime = clip == null ? 0 : Math.Max(0, normalizedTime) * clip.length;
            playing = clip != null;
        }

        AnimationClip Clip()
        {
            return clips.FirstOrDefault(c => c.name == state);
        }

        internal void Advance(float step)
        {
            AnimationClip clip = Clip();
            if (!playing || clip == null) return;
            float from = clipTime;
            clipTime += step;
            foreach (AnimationEvent e in clip.events.Where(e => e.time > from && e.time <= clipTime).ToList())
            {
                gameObject.SendMessage(e.functionName);
            }
            if (clipTime >= clip.length)
            {
                if (clip.loop && clip.length > 0 && state == clip.name) clipTime -= clip.length;
                else playing = false;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip)
        {
            if (mute || clip == null) return;
            Console.WriteLine("sound: " + clip.name + (pitch == 1 ? "" : string.Format(CultureInfo.InvariantCulture, " pitch {0:0.##}", pitch)));
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        /// <summary>
        /// This only sets the flag, and nothing here clears it; in Unity isPlaying is a read-only
        /// property that turns false once the system finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public static class ScreenCapture
    {
        // A blank placeholder: the bytes of a 1x1 white PNG, as there is no renderer.
        static readonly byte[] blank = Convert.FromHexString("89504E470D0A1A0A0000000D4948445200000001000000010802000000907753DE0000000C49444154789C63F8FFFF3F0005FE02FE0DEF46B80000000049454E44AE426082");

        /// <summary>
        /// This writes at once and creates the folder first, while Unity saves the rendered frame
        /// at the end of the current frame.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            File.WriteAllBytes(filename, blank);
        }
    }

    // Kept in the file at path, so values survive a restart; with no path, in memory only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static string path
        {
            set
            {
                file = value;
                values.Clear();
                if (file == null || !File.Exists(file)) return;
                foreach (string line in File.ReadAllLines(file))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value.ToString(CultureInfo.InvariantCulture);
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value.ToString("R", CultureInfo.InvariantCulture);
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        /// <summary>
        /// The whole file is rewritten on every change, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Save()
        {
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Resources
    {
        // A .json or .txt file is a TextAsset; an .asset file is a ScriptableObject whose JSON
        // names its class in "m_Script".
        public static Object Load(string path)
        {
            // Each call reads the file again and builds a new object, so two loads of one path
            // give separate instances; Unity hands back the same loaded asset.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            if (file == null) return null;
            string text = File.ReadAllText(file);
            if (Path.GetExtension(file) != ".asset") return new TextAsset(name, text);
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(doc.RootElement.GetProperty("m_Script").GetString());
                JsonUtility.Fill(so, doc.RootElement);
                so.name = name;
                return so;
            }
        }
    }

    // Public and [SerializeField] fields, as Unity serializes them.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            object target = Activator.CreateInstance(typeof(T), true);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                Fill(target, doc.RootElement);
            }
            return (T)target;
        }

        public static string ToJson(object obj)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
            {
                Write(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        internal static void Fill(object target, JsonElement json)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (json.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(target, Read(value, f.FieldType));
            }
        }

        /// <summary>
        /// This reads only strings, ints and arrays of them, and any other field type throws, while
        /// Unity also reads floats, bools, lists and nested serializable classes.
        /// </summary>
        static object Read(JsonElement value, Type type)
        {
            if (type == typeof(string)) return value.GetString();
            if (type == typeof(int)) return value.GetInt32();
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), value.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray()) array.SetValue(Read(item, type.GetElementType()), i++);
                return array;
            }
            throw new NotSupportedException(type.Name);
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            if (value is string s)
            {
                writer.WriteStringValue(s);
                return;
            }
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(value.GetType()))
            {
                writer.WritePropertyName(f.Name);
                Write(writer, f.GetValue(value));
            }
            writer.WriteEndObject();
        }
    }
}
