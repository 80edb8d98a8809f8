// Plain stand-in of the Unity engine: time, input, cursor, screen, application, log, saved preferences, scenes, resources, attributes, coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        internal static float s_levelLoadTime;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad => time - s_levelLoadTime;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = Mathf.Max(0f, value); }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }
        internal static void Reset() { s_timeScale = 1f; time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; frameCount = 0; s_levelLoadTime = 0f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_pendingDown = new HashSet<KeyCode>(), s_pendingUp = new HashSet<KeyCode>(), s_autoRelease = new HashSet<KeyCode>();
        internal static Vector2 s_mousePosition, s_pendingDelta, s_delta;
        internal static string s_pendingText = "";
        internal static string EngineTypedText { get; private set; } = "";

        public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked
            ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : new Vector3(s_mousePosition.x, s_mousePosition.y, 0f);
        /// <summary>
        /// GetKey and GetKeyUp are private here, while Unity makes them public.
        /// </summary>
        private static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        private static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Mouse axes are this frame's movement in pixels times Unity's default sensitivity 0.1; keyboard axes are -1, 0 or 1.</summary>
        public static float GetAxis(string axisName)
        {
            // Unity eases the Horizontal and Vertical axes toward their target over several frames
            // and throws an ArgumentException for an axis name it does not know. This returns the
            // target at once and gives 0 for any other name.
            switch (axisName)
            {
                case "Mouse X": return s_delta.x * 0.1f;
                case "Mouse Y": return s_delta.y * 0.1f;
                case "Horizontal": return Dir(KeyCode.D, KeyCode.RightArrow) - Dir(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Dir(KeyCode.W, KeyCode.UpArrow) - Dir(KeyCode.S, KeyCode.DownArrow);
                default: return 0f;
            }
        }
        static float Dir(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        internal static void Press(KeyCode k) { s_pendingDown.Add(k); s_autoRelease.Add(k); }
        internal static void Hold(KeyCode k) { s_pendingDown.Add(k); s_autoRelease.Remove(k); }
        // A key held and let go before the next frame is pressed for that frame, as a tap is.
        internal static void Release(KeyCode k) { if (s_pendingDown.Contains(k) && !s_held.Contains(k)) s_autoRelease.Add(k); else s_pendingUp.Add(k); }

        internal static void BeginFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (KeyCode k in s_pendingUp) if (s_held.Remove(k)) s_up.Add(k);
            foreach (KeyCode k in s_pendingDown) if (s_held.Add(k)) s_down.Add(k);
            s_pendingDown.Clear(); s_pendingUp.Clear();
            foreach (KeyCode k in s_autoRelease) s_pendingUp.Add(k);
            s_autoRelease.Clear();
            s_delta = s_pendingDelta; s_pendingDelta = Vector2.zero;
            // As in Unity, a locked cursor stays at the screen's centre (the movement only turns the view), and is there when freed.
            s_mousePosition = Cursor.lockState == CursorLockMode.Locked ? new Vector2(Screen.width / 2f, Screen.height / 2f) : s_mousePosition + s_delta;
            EngineTypedText = s_pendingText; s_pendingText = "";
            if (s_down.Contains(KeyCode.Backspace)) EngineTypedText += "\b";   // as Input.inputString gets it
        }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); s_delta = Vector2.zero; EngineTypedText = ""; }
        internal static void Reset()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_pendingDown.Clear(); s_pendingUp.Clear(); s_autoRelease.Clear();
            s_mousePosition = new Vector2(Screen.width / 2f, Screen.height / 2f); s_pendingDelta = s_delta = Vector2.zero;
            s_pendingText = ""; EngineTypedText = "";
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        /// <summary>The texture last given to SetCursor (null: the system arrow).</summary>
        public static Texture2D currentTexture { get; private set; }
        /// <summary>
        /// Only the texture is kept; the hotspot and cursorMode that Unity uses to place and draw
        /// the cursor are ignored.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => currentTexture = texture;
        internal static void Reset() { lockState = CursorLockMode.None; visible = true; currentTexture = null; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays fixed at 1920 by 1080 and cannot be changed here, and setting fullScreen
        /// changes nothing else.
        /// </summary>
        private static int s_width = 1920, s_height = 1080;
        public static int width => s_width;
        public static int height => s_height;
        public static bool fullScreen { get; set; } = true;
        internal static void Reset() { s_width = 1920; s_height = 1080; fullScreen = true; }
    }

    public static class Application
    {
        /// <summary>
        /// Unity closes the player on Quit and hands the address to the system on OpenURL. Here
        /// Quit only sets the host's flag and OpenURL only records the address, and each writes a
        /// log line.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("[Application.Quit]"); }
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("[Application.OpenURL] " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        /// <summary>
        /// The "Warning: " and "Error: " prefixes exist only in this log; Unity's console marks the
        /// severity without adding text to the message.
        /// </summary>
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Write("Error: " + message); }
        static void Write(string line) { Engine.Log.Add(line); Engine.LogWriter?.Invoke(line); }
    }

    /// <summary>Saved preferences: in memory, and in the host's file when it names one (read then; written by Save).</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_file;
        public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static void SetString(string key, string value) => s_values[key] = value;
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteAll() => s_values.Clear();

        /// <summary>Host-facing: keeps the preferences in this file from now on, reading what it holds (null: memory only).</summary>
        internal static string File
        {
            get => s_file;
            set
            {
                s_file = value;
                if (value == null || !System.IO.File.Exists(value)) return;
                // One entry a line: type, key and value, tab-separated; the key and a string value escaped.
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                foreach (string line in System.IO.File.ReadAllLines(value))
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string key = Uri.UnescapeDataString(f[1]);
                    if (f[0] == "int") s_values[key] = int.Parse(f[2], inv);
                    else if (f[0] == "float") s_values[key] = float.Parse(f[2], inv);
                    else s_values[key] = Uri.UnescapeDataString(f[2]);
                }
            }
        }

        public static void Save()
        {
            if (s_file == null) return;
            var lines = new List<string>();
            foreach (var kv in s_values)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string v = kv.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + v);
            }
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(s_file)));
            System.IO.File.WriteAllLines(s_file, lines);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.s_resources.TryGetValue(path, out Object o) ? o as T : null;
    }

    // ---------- coroutine yields ----------
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
        internal object m_wait;
        internal int m_waitFrame;
        internal float m_resumeAt;
        internal bool m_done;
        internal void Stop() { m_done = true; Engine.Remove(this); }
    }

    // ---------- attributes ----------
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() { minLines = 3; maxLines = 3; }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the current frame (now, between frames) through the host's registered builder.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.s_activeScene };
    }
}
