// Stand-in for the Unity engine (not Unity itself): log, saved preferences, resources, JSON,
// cursor, legacy input, cameras, audio and animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string level, object message)
        {
            string line = level + message;
            lock (Engine.Log)
            {
                Engine.Log.Add(line);
            }
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
    }

    /// <summary>
    /// Preferences in a JSON file. The setting UNITY_PLAYERPREFS_FILE (environment) gives its path;
    /// unset, it is PlayerPrefs.json in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE") ?? "PlayerPrefs.json"; }
        }

        private static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        internal static void Reload()
        {
            store = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Data.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Data.floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Data.strings[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }

    /// <summary>Reads Resources/&lt;path&gt;.json from the first folder above the program that holds Resources/.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached))
            {
                return cached as T;
            }
            string file = null;
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && file == null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Resources")))
                {
                    file = Path.Combine(dir.FullName, "Resources", path + ".json");
                }
            }
            if (file == null || !File.Exists(file))
            {
                return null;
            }
            string text = File.ReadAllText(file);
            Object loaded;
            if (typeof(T) == typeof(TextAsset))
            {
                loaded = new TextAsset(text);
            }
            else
            {
                loaded = ScriptableObject.CreateInstance(typeof(T));
                JsonUtility.FromJsonOverwrite(text, loaded);
            }
            loaded.name = Path.GetFileName(path);
            cache[key] = loaded;
            return (T)loaded;
        }
    }

    /// <summary>Hands on to Newtonsoft.Json: public fields and [SerializeField] fields only.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> list = new List<MemberInfo>();
                foreach (FieldInfo f in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Unlike Unity's JsonUtility, a public field marked [NonSerialized] is still
                    // included, and nested class types need no [Serializable] attribute.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    /// <summary>
    /// Only two modes exist here, while Unity also has Confined.
    /// </summary>
    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    /// <summary>Legacy input: axis values the host sets for one frame.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> next = new Dictionary<string, float>();

        internal static void NextFrame()
        {
            axes.Clear();
            foreach (KeyValuePair<string, float> kv in next)
            {
                axes[kv.Key] = kv.Value;
            }
            next.Clear();
        }

        public static float GetAxis(string axisName)
        {
            // An axis name the host never set gives 0 here, whereas Unity throws for an axis that
            // is not set up.
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Engine.Components<Camera>().Find(cam => cam.CompareTag("MainCamera") && cam.isActiveAndEnabled); }
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent placeholder clip.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;

        /// <summary>
        /// The body is empty, so unlike Unity no sound plays and time never advances.
        /// </summary>
        public void Play()
        {
        }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }

        /// <summary>
        /// The body is empty: the trigger is not recorded, unlike Unity, where it sets the
        /// parameter until a transition consumes it.
        /// </summary>
        public void SetTrigger(string name)
        {
        }
    }
}
