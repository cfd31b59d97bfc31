// Stand-in for the Unity engine (UnityEngine): Application, Debug, Time, Screen, Input, PlayerPrefs and Resources, no rendering.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at Android here, as isPlaying, isEditor and isMobilePlatform are fixed; Unity
        /// reports the platform and mode actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        /// <summary>
        /// Lies under the system temp folder, not the per-app data folder Unity gives.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        /// <summary>
        /// Always "1.0" here, not the version set in the player settings as in Unity.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>
        /// OpenURL and Quit only log here; Unity opens the URL and quits the player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    // Writes to standard error with a prefix; errors and exceptions are also kept in Host.Errors.
    public static class Debug
    {
        public static bool isDebugBuild { get; set; } // set by the start's --debug

        static void Write(string prefix, string message, bool error)
        {
            lock (Host.Errors)
            {
                Console.Error.WriteLine(prefix + message);
                if (error)
                {
                    Host.Errors.Add(message);
                }
            }
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write("[Log] ", Text(message), false); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[Warning] ", Text(message), false); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write("[Error] ", Text(message), true); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            lock (Host.Errors)
            {
                Console.Error.WriteLine("[Error] " + exception);
                Host.Errors.Add(exception.GetType().Name + ": " + exception.Message);
            }
        }
    }

    // A frame lasts 1/30 s of unscaled time; no wall clock, so runs repeat exactly.
    public static class Time
    {
        const float FrameLength = 1f / 30f;

        static double scaled, unscaled;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return FrameLength; } }
        public static float time { get { return (float)scaled; } }
        public static float unscaledTime { get { return (float)unscaled; } }
        /// <summary>
        /// Follows simulated frames here, unlike Unity, where it keeps running with real time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = FrameLength * timeScale;
            if (frameCount > 1)
            {
                scaled += deltaTime;
                unscaled += FrameLength;
            }
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = 0f;
            scaled = unscaled = 0.0;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size and dpi here; Unity reports the real display.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 326f; } }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    // Input as set by Host for one frame at a time: a tap is mouse button 0 (and one touch) down at the screen
    // centre in one frame and up in the next; a drag holds it between them while it moves from the centre.
    public static class Input
    {
        sealed class FrameInput
        {
            internal bool down;
            internal bool held;
            internal bool up;
            internal Vector2 offset;
            internal readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        }

        static readonly Queue<FrameInput> queued = new Queue<FrameInput>();
        static FrameInput current = new FrameInput();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get { return new Vector3(Screen.width / 2f + current.offset.x, Screen.height / 2f + current.offset.y, 0f); } }
        /// <summary>
        /// Only button 0 ever reads as pressed in this stub; Unity tracks each button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && current.down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.up; }
        public static bool GetMouseButton(int button) { return button == 0 && (current.down || current.held); }
        /// <summary>
        /// GetKey is true only in the frame the key is queued, like GetKeyDown, and GetKeyUp is
        /// always false; in Unity GetKey stays true while held and GetKeyUp fires on release.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return current.keys.Contains(key); }
        public static bool GetKey(KeyCode key) { return current.keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool anyKeyDown { get { return current.down || current.keys.Count > 0; } }
        public static int touchCount { get { return current.down || current.held || current.up ? 1 : 0; } }

        public static Touch[] touches
        {
            get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            // tapCount is always 1 and deltaPosition stays zero even while dragging; Unity counts
            // taps and reports movement since the last frame.
            return new Touch { fingerId = 0, position = mousePosition, tapCount = 1, deltaTime = Time.unscaledDeltaTime, phase = current.down ? TouchPhase.Began : current.held ? TouchPhase.Moved : TouchPhase.Ended };
        }

        internal static void QueueTap()
        {
            queued.Enqueue(new FrameInput { down = true });
            queued.Enqueue(new FrameInput { up = true });
        }

        internal static void QueueDrag(Vector2 by, int frames)
        {
            queued.Enqueue(new FrameInput { down = true });
            for (int i = 1; i <= frames; i++)
            {
                queued.Enqueue(new FrameInput { held = true, offset = by * ((float)i / frames) });
            }
            queued.Enqueue(new FrameInput { up = true, offset = by });
        }

        internal static void QueueKey(KeyCode key)
        {
            if (queued.Count == 0)
            {
                queued.Enqueue(new FrameInput());
            }
            queued.Peek().keys.Add(key);
        }

        internal static void BeginFrame() { current = queued.Count > 0 ? queued.Dequeue() : new FrameInput(); }

        internal static void Reset()
        {
            queued.Clear();
            current = new FrameInput();
            multiTouchEnabled = true;
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
    public class PlayerPrefs
    {
        static Dictionary<string, string[]> data;
        static readonly object sync = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> Data
        {
            get
            {
                if (data == null)
                {
                    data = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }
                return data;
            }
        }

        internal static void Unload() { lock (sync) { data = null; } }

        static void Set(string key, string type, string value)
        {
            lock (sync)
            {
                Data[key] = new[] { type, value };
                // Each change is written to disk at once here; Unity keeps changes in memory until
                // Save or quit.
                Save();
            }
        }

        static string Get(string key, string type)
        {
            lock (sync)
            {
                return Data.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
        public static bool HasKey(string key) { lock (sync) { return Data.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (sync) { Data.Remove(key); Save(); } }
        public static void DeleteAll() { lock (sync) { Data.Clear(); Save(); } }

        public static void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
            }
        }
    }

    // Text assets come from the Resources folder copied beside the program; art is a blank placeholder;
    // a GameObject is the template Host.Prefabs builds.
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached) return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object result = null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                result = Engine.Prefab(path)?.GetComponent(type);
            }
            else if (type == typeof(GameObject))
            {
                result = Engine.Prefab(path);
            }
            else if (IsArt(type))
            {
                // Yields a blank object even when no asset exists at the path; Unity's
                // Resources.Load returns null then.
                result = (Object)Activator.CreateInstance(type.IsAbstract ? typeof(Texture2D) : type, true);
                result.name = name;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in TextExtensions)
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file))
                    {
                        result = ext == ".bytes" ? new TextAsset(File.ReadAllBytes(file)) : new TextAsset(File.ReadAllText(file));
                        result.name = name;
                        break;
                    }
                }
                if (result == null && type == typeof(Object))
                {
                    result = Engine.Prefab(path);
                }
            }
            if (result != null)
            {
                loaded[key] = result;
            }
            return result;
        }

        static bool IsArt(Type type)
        {
            return typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material);
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Loads synchronously and is done at once; Unity's request completes in a later frame.
            var request = new ResourceRequest { m_Asset = Load(path, type) };
            request.SetDone();
            return request;
        }

        /// <summary>
        /// Does nothing here; Unity unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> result = Engine.Find<Object>(type, true);
            foreach (Object o in loaded.Values)
            {
                if (o && type.IsInstanceOfType(o) && !result.Contains(o))
                {
                    result.Add(o);
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o); }
    }
}
