// Stand-in for Unity's runtime services: math types, time, random, the log, the application and
// its platform, PlayerPrefs in a file, the Resources folder, the screen, the cursor and layers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        /// <summary>
        /// Compares exactly, where Unity's Color equality allows a tiny difference.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) { return Math.Max(a, b); }
    }

    public static class Time
    {
        /// <summary>Fixed: one frame is 1/60 s.</summary>
        public static float deltaTime { get { return Engine.FrameSeconds; } }
        public static float time { get { return (float)Engine.time; } }
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>Returns a value from min (inclusive) to max (exclusive); min when they meet.</summary>
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
    }

    public static class Debug
    {
        /// <summary>Every line logged since the last Engine.Reset, as printed.</summary>
        public static readonly List<string> history = new List<string>();

        internal static void Write(string kind, object message)
        {
            string line = "[" + kind + "] " + message;
            history.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write("log", message); }
        public static void LogWarning(object message) { Write("warning", message); }
        public static void LogError(object message) { Write("error", message); }
        public static void LogException(Exception exception) { Write("exception", exception); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        internal static readonly List<string> externalEvalScripts = new List<string>();

        /// <summary>Set by the player's option or a test; the desktop player by default.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isWebPlayer { get { return platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer; } }
        public static bool isEditor
        {
            get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH points it at another folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                // The folder name is fixed, where Unity builds it from the company and product
                // names. The folder is created on each read.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The scripts handed to the browser, newest last.</summary>
        public static IReadOnlyList<string> ExternalEvalScripts { get { return externalEvalScripts; } }

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>The browser stand-in: keeps and logs the script.</summary>
        public static void ExternalEval(string script)
        {
            externalEvalScripts.Add(script);
            Debug.Log("[browser] ExternalEval (" + script.Length + " chars): " + (script.Length > 120 ? script.Substring(0, 120) + "..." : script));
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }

        internal static void Clear() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void Save()
        {
            // Only this writes the file. Unlike Unity, which also saves when the application
            // quits, values set without a call here are not written and are dropped when Clear
            // runs.
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset() { }

        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class Font : Object { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps from 0 to 1 with no values between, unlike Unity's gradual progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return isDone ? loaded : null; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The Resources folder beside the built assemblies.</summary>
        public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Clear() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Finds the file by its path without extension; a missing file gives null.</summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset))
                return asset;
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            string stem = Path.GetFileName(path);
            // Where several files share the stem, the first in ordinal order is taken whatever
            // type is asked for. Load<T> then gives null if that file's asset is of another type,
            // whereas Unity picks the asset matching the type.
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem)
                : null;
            if (file != null)
                asset = Read(file);
            if (asset != null)
            {
                asset.name = stem;
                loaded[path] = asset;
            }
            return asset;
        }

        static Object Read(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".csv":
                case ".txt":
                    return new TextAsset { bytes = File.ReadAllBytes(file) };
                case ".prefab":
                    return new GameObject(Path.GetFileNameWithoutExtension(file), true, true);
                case ".wav":
                    return AudioClip.FromWav(File.ReadAllBytes(file));
                case ".png":
                    return Texture2D.FromPngHeader(File.ReadAllBytes(file));
                case ".ttf":
                case ".otf":
                    return new Font();
            }
            return null;
        }

        /// <summary>The request is done a frame later.</summary>
        public static ResourceRequest LoadAsync(string path)
        {
            // The asset is read at once; only isDone waits, and asset stays null until then.
            ResourceRequest request = new ResourceRequest { loaded = Load(path) };
            Engine.requests.Add(request);
            return request;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, where Unity reports the real screen or window resolution.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        /// <summary>The texture last set, null for the system cursor.</summary>
        public static Texture2D Texture { get; private set; }

        /// <summary>
        /// hotspot and cursorMode are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Texture = texture; }

        internal static void Reset()
        {
            visible = true;
            Texture = null;
        }
    }

    public static class LayerMask
    {
        /// <summary>The index of the layer in ProjectSettings/TagManager.asset; -1 if none has the name.</summary>
        public static int NameToLayer(string layerName)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
            if (!File.Exists(file))
                return -1;
            bool inLayers = false;
            int layer = 0;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == "layers:")
                {
                    inLayers = true;
                    continue;
                }
                if (!inLayers)
                    continue;
                if (!line.StartsWith("-"))
                    break;
                if (line.Substring(1).Trim() == layerName)
                    return layer;
                layer++;
            }
            return -1;
        }
    }
}
