// Stand-in for the Unity engine's services (UnityEngine): Input, which the host sets for the next
// frame; the orthographic Camera; PlayerPrefs, kept in PlayerPrefs.json in the working directory;
// Application; Resources, read from Resources/ under the working directory; JsonUtility, through
// System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode
    {
        Q
    }

    public static class Input
    {
        static bool held;
        static bool wasHeld;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The host's touch for the next frame: the pointer in screen pixels, and whether it is down.
        /// </summary>
        public static void SetMouse(Vector3 position, bool isHeld)
        {
            mousePosition = position;
            held = isHeld;
        }

        /// <summary>
        /// The host's key press for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && !wasHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !held && wasHeld;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        internal static void EndFrame()
        {
            wasHeld = held;
            keys.Clear();
        }
    }

    /// <summary>
    /// An orthographic camera on a 720 x 1280 pixel screen, 100 pixels a world unit, the world's
    /// origin at the screen's centre.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3((position.x - 360) / 100, (position.y - 640) / 100, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * 100 + 360, position.y * 100 + 640, position.z);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath
        {
            get { return Path.Combine(Application.dataPath, "PlayerPrefs.json"); }
        }

        /// <summary>
        /// Read from the file at first use.
        /// </summary>
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JsonElement> pair in
                                 JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        {
                            prefs[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number
                                ? pair.Value.GetInt32()
                                : pair.Value.GetString();
                        }
                    }
                }

                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions {WriteIndented = true}));
        }
    }

    public static class Application
    {
        public static string dataPath
        {
            get { return Directory.GetCurrentDirectory(); }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        public static void LoadLevel(string name)
        {
            Engine.LoadLevel(name);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The text of the file Resources/path.* under dataPath, or null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : TextAsset
        {
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            return file == null ? null : (T) new TextAsset(File.ReadAllText(file));
        }
    }

    /// <summary>
    /// The public fields of [Serializable] classes, as JSON.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions {IncludeFields = true};

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) {WriteIndented = prettyPrint});
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
