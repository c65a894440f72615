// Stand-in for Unity's Time, Input, Cursor, Screen, Debug, Application, JsonUtility and settings classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Every frame advances by exactly fixedDeltaTime scaled by timeScale, so deltaTime is
            // fixed here, unlike Unity, where it is the measured time since the previous frame.
            deltaTime = fixedDeltaTime * timeScale;
            time += deltaTime;
            unscaledTime += fixedDeltaTime;
        }

        internal static void Reset() { time = deltaTime = unscaledTime = 0; timeScale = 1; frameCount = 0; }
    }

    public enum KeyCode { None, UpArrow, DownArrow }

    // The host sets the input from typed commands: Press (down for one frame), Hold, Release, SetAxis.
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(string name) => down.Contains(name);
        /// <summary>
        /// A name never set here reads as 0 or false, unlike Unity, which throws an
        /// ArgumentException for an axis or button missing from its Input Manager.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;

        public static void Press(string name) { Hold(name); pressed.Add(name); }
        public static void Hold(string name) { if (held.Add(name)) down.Add(name); }
        public static void Release(string name) => held.Remove(name);
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void EndFrame()
        {
            down.Clear();
            foreach (string p in pressed) held.Remove(p);
            pressed.Clear();
        }

        internal static void Reset() { held.Clear(); down.Clear(); pressed.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class QualitySettings
    {
        public static int pixelLightCount = 4;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[{Time.time:0.00}] {message}");
        public static void LogError(object message) => Console.WriteLine($"[{Time.time:0.00}] Error: {message}");
        // Editor drawing: nothing to show here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }

    public static class Application
    {
        // RENDAZO_DATA points the persistent data folder elsewhere.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("RENDAZO_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Rendazo");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Engine.SendAll("OnApplicationQuit");
            Engine.quit = true;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json also writes public properties, unlike Unity's JsonUtility, which writes
        /// only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
