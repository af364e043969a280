// Stand-in for the Unity engine's static services (UnityEngine): Debug, Time, Screen, Input,
// Application, PlayerPrefs (kept in a file), Resources and JsonUtility (handed on to Newtonsoft.Json
// with Unity's rules: public and [SerializeField] fields of [Serializable] classes).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {

    /// <summary>
    /// These services are mostly fixed values and flags: only four keys exist, keys come only from
    /// PressKey, and there are never any touches.
    /// </summary>
    public enum KeyCode { None, Escape, Space, Return }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp }
    public enum SystemLanguage { ChineseSimplified, ChineseTraditional, English }
    public enum FullScreenMovieControlMode { Full, Minimal, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, Fill }

    public static class Debug {
        public static void Log(object message) { Engine.Output(message?.ToString()); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogException(Exception e) { Log("Exception: " + e); }
    }

    public static class Time {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        static float s_HeldSince = -1, s_Held;
        /// <summary>While the host app holds the player, game time stands still.</summary>
        internal static void Hold(bool held) {
            if (held && s_HeldSince < 0) {
                s_HeldSince = realtimeSinceStartup;
            } else if (!held && s_HeldSince >= 0) {
                s_Held += realtimeSinceStartup - s_HeldSince;
                s_HeldSince = -1;
            }
        }
        internal static void Advance() {
            float now = realtimeSinceStartup - s_Held;
            deltaTime = now - time;
            time = now;
        }
    }

    public static class Screen {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// The fullscreen flag is ignored here.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public struct Touch {
        public TouchPhase phase { get; set; }
    }

    public static class Input {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        /// <summary>The player's `key`: the key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) { s_Pressed.Add(key); }
        internal static void EndFrame() {
            s_Down.Clear();
            s_Down.UnionWith(s_Pressed);
            s_Pressed.Clear();
        }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>The player has no touch screen: there are no touches.</summary>
        static readonly Touch[] s_Touches = new Touch[0];
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
    }

    public static class Application {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "stickmen");
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "stickmen-cache");
        public static int targetFrameRate { get; set; } = 30;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        /// <summary>
        /// Logs and sets a flag rather than closing the player itself, as Unity does.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        /// <summary>
        /// Only logs the address here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class Handheld {
        /// <summary>
        /// Only logs and reports success; no movie plays.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
            Debug.Log("Handheld.PlayFullScreenMovie " + path);
            return true;
        }
    }

    public static class PlayerPrefs {
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, object> Load() {
            return System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
        }
        /// <summary>
        /// Each set reads and rewrites the whole file at once, so nothing waits for
        /// PlayerPrefs.Save, unlike Unity, which keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) {
            Dictionary<string, object> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }
        public static int GetInt(string key, int defaultValue = 0) { return Load().TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
    }

    public static class Resources {
        /// <summary>The project's resources: a blank placeholder of the asked type, named by its path.</summary>
        public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
        /// <summary>
        /// Nothing is unloaded; the operation is finished at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public static class JsonUtility {
        class UnityRules : DefaultContractResolver {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    .Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                Type t = ((FieldInfo)member).FieldType;
                Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : t;
                p.Readable = p.Writable = true;
                p.Ignored = !(element.IsPrimitive || element.IsEnum || element == typeof(string) || element.IsDefined(typeof(SerializableAttribute), false));
                return p;
            }
        }
        /// <summary>
        /// Every error is marked handled, so malformed JSON does not throw, unlike Unity's
        /// JsonUtility, which throws on it.
        /// </summary>
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings {
            ContractResolver = new UnityRules(), Error = (s, e) => e.ErrorContext.Handled = true
        };
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_Settings); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, s_Settings); }
    }
}
