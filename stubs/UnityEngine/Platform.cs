// Stand-in for Unity's engine (UnityEngine): input, time, screen, the platform, saved values and prefab loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public enum RuntimePlatform {
        LinuxPlayer,
        IPhonePlayer,
        Android
    }

    public enum TouchPhase {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public static class Input {
        /// <summary>
        /// The host's part: the pointer and the keys that the next frame sees.
        /// </summary>
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static List<string> keysHeld = new List<string>();
        static bool _was, _now;

        /// <summary>
        /// Always zero in this stub. Unity reports the current touches on touch devices.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static bool GetKey(string name) { return keysHeld.Contains(name); }
        /// <summary>
        /// The button argument is ignored in all three queries. Any button index reads the one
        /// host-fed state, while Unity tells the primary, secondary and middle buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button) { return _now; }
        public static bool GetMouseButtonDown(int button) { return _now && !_was; }
        public static bool GetMouseButtonUp(int button) { return _was && !_now; }

        internal static void NextFrame() {
            _was = _now;
            _now = mouseHeld;
        }
    }

    public static class Time {
        /// <summary>
        /// A fixed, writable value here. In Unity it is read-only and measured each frame.
        /// </summary>
        public static float deltaTime = 1f / 60f;
    }

    public static class Screen {
        public static int width = 1280;
        public static int height = 720;

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor;
        public static int targetFrameRate;
    }

    public static class SystemInfo {
        /// <summary>
        /// Returns a description of the operating system, not the hardware model that Unity
        /// reports.
        /// </summary>
        public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// Values kept in the file at path, one "key=value" a line, or in memory while path is null.
    /// </summary>
    public static class PlayerPrefs {
        static string _path;
        static Dictionary<string, string> _values;

        /// <summary>
        /// The host's part: setting it reads the values anew.
        /// </summary>
        public static string path { get { return _path; } set { _path = value; _values = null; } }

        static Dictionary<string, string> Values() {
            if (_values == null) {
                _values = path != null && File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).Where(kv => kv.Length == 2).ToDictionary(kv => kv[0], kv => kv[1])
                    : new Dictionary<string, string>();
            }
            return _values;
        }

        public static string GetString(string key, string defaultValue = "") {
            string value;
            return Values().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) {
            Values()[key] = value;
            // Each change is written to the file at once here. Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            if (path != null) { File.WriteAllLines(path, _values.Select(kv => kv.Key + "=" + kv.Value)); }
        }
    }

    /// <summary>
    /// Loads Resources/PATH.prefab beside the assembly: each line but comments is one part,
    /// "name x y z yAngle scale Component[=argument]...", the first the root, the others its children.
    /// </summary>
    public static class Resources {
        internal static bool loading;
        static Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>
        /// The same asset for the same path, as in the engine.
        /// </summary>
        public static Object Load(string path) {
            Object asset;
            if (!_loaded.TryGetValue(path, out asset)) { _loaded[path] = asset = Read(path); }
            return asset;
        }

        static Object Read(string path) {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
            if (!File.Exists(file)) { return null; }
            loading = true;
            try {
                GameObject root = null;
                foreach (string line in File.ReadAllLines(file).Where(l => l.Length > 0 && !l.StartsWith("#"))) {
                    string[] t = line.Split(' ');
                    float[] n = t.Skip(1).Take(5).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    GameObject go = new GameObject(root == null ? Path.GetFileName(path) : t[0]);
                    go.transform.Attach(root == null ? null : root.transform);
                    go.transform.localPosition = new Vector3(n[0], n[1], n[2]);
                    go.transform.localRotation = Quaternion.AngleAxis(n[3], Vector3.up);
                    go.transform.localScale = Vector3.one * n[4];
                    foreach (string[] part in t.Skip(6).Select(s => s.Split('='))) {
                        Component c = go.AddComponent(part[0]);
                        string arg = part.Length > 1 ? part[1] : null;
                        if (c is MeshFilter) {
                            float[] size = arg.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                            ((MeshFilter)c).sharedMesh = Mesh.Box(new Vector3(size[0], size[1], size[2]));
                        } else if (c is Renderer) {
                            ((Renderer)c).sharedMaterials = new Material[] { new Material(arg ?? "Default-Diffuse") };
                        } else if (c is Collider) {
                            ((Collider)c).isTrigger = arg == "trigger";
                        }
                    }
                    root = root ?? go;
                }
                return root;
            } finally {
                loading = false;
            }
        }
    }

    /// <summary>
    /// The device bridge: no device here, so each call is logged and kept in order in calls, and a call
    /// that returns an object returns a new one.
    /// </summary>
    public class AndroidJavaObject {
        public static List<string> calls = new List<string>();
        readonly string _name;

        public AndroidJavaObject(string className, params object[] args) : this(className, false) {
            Log("new " + className, args);
        }

        internal AndroidJavaObject(string name, bool quiet) { _name = name; }

        static void Log(string call, object[] args) {
            calls.Add(call + "(" + string.Join(", ", args) + ")");
            Debug.Log("AndroidJava: " + calls.Last());
        }

        T Result<T>(string member, object[] args) {
            Log(_name + "." + member, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_name + "." + member, true) : default(T);
        }

        public void Call(string methodName, params object[] args) { Log(_name + "." + methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName, new object[0]); }

        public override string ToString() { return _name; }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    /// <summary>
    /// The default platform: no service behind it, so its user never signs in and nothing is reported.
    /// </summary>
    class Local : ISocialPlatform, ILocalUser {
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) { callback(false); } }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) { callback(false); } }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter {
    public class GameCenterPlatform {
        public static bool showsCompletionBanner;

        public static void ShowDefaultAchievementCompletionBanner(bool value) { showsCompletionBanner = value; }
    }
}

namespace UnityEngine {
    public static class Social {
        public static SocialPlatforms.ISocialPlatform Active = new SocialPlatforms.Local();

        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
