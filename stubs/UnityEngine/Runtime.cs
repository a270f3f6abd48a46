// Stand-in for the Unity engine: time, input, application, screen, logging, PlayerPrefs, Resources,
// JsonUtility, assets, audio, particles, the Android bridge and the canvas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Engine.keys.Contains(key); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get { return Engine.version; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void Quit()
        {
            if (Engine.quitRequested) return;
            Engine.Broadcast("OnApplicationQuit");
            Engine.quitRequested = true;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static float dpi { get { return Engine.dpi; } }
        public static int width { get { return Engine.screenWidth; } }
        public static int height { get { return Engine.screenHeight; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth { get { return Engine.screenWidth; } }
        public int systemHeight { get { return Engine.screenHeight; } }
    }

    public static class Debug
    {
        static void Write(string level, object message) { Console.Error.WriteLine("[" + level + "] " + message); }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    /// <summary>Kept in a JSON file (Engine.prefsPath), written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Reload()
        {
            values = File.Exists(Engine.prefsPath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Engine.prefsPath))
                : new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) ? v : defaultValue; }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            File.WriteAllText(Engine.prefsPath, JsonSerializer.Serialize(values));
        }
    }

    public static class Resources
    {
        /// <summary>Missing art: a blank placeholder asset named by the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }

    /// <summary>Public and [SerializeField] fields, by System.Text.Json; bad JSON throws ArgumentException.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object || info.Type.Namespace == "System" || info.Type.Namespace?.StartsWith("System.") == true) return;
            info.Properties.Clear();
            foreach (var f in Engine.SerializedFields(info.Type))
            {
                var property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                property.Get = f.GetValue;
                property.Set = f.SetValue;
                info.Properties.Add(property);
            }
        }

        public static T FromJson<T>(string json)
        {
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    /// <summary>Holds the main module's duration and start delay; shows nothing.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        [SerializeField] float startDelay;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public MinMaxCurve startDelay { get { return new MinMaxCurve(system.startDelay); } set { system.startDelay = value.constant; } }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    /// <summary>The Android bridge: the activity's moveTaskToBack sends the app to the background.</summary>
    public class AndroidJavaObject
    {
        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(); }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName != "moveTaskToBack") throw new NotSupportedException(methodName);
            Engine.Broadcast("OnApplicationFocus", false);
            return (T)(object)true;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }

    public class Canvas : Behaviour
    {
        /// <summary>No layout engine: nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
    }
}
