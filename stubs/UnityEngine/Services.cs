// Stand-in for Unity's platform services: Application, WWW (real HTTP, loopback only), Resources (JSON assets), Input, Screen, Camera, Android bridge, Social, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        NumberPad = 4
    }

    public static class Application
    {
        internal static string dataPathOverride;
        internal static bool quitRequested;

        /// <summary>The host's data folder (--data DIR), else ~/.cardgame-data; created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = dataPathOverride ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cardgame-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed answers: the network always reads as reachable by local network and the platform
        /// as Android, whatever machine runs this, whereas Unity reports the real device.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>
        /// Only logged; Unity hands the address to the system's browser or URL handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        /// <summary>Logged; the host ends the run (EngineHost.QuitRequested).</summary>
        public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 720 by 1280 screen; setting orientation only stores the value and never swaps
        /// width and height as a rotated device would.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class Input
    {
        internal static Vector3 mousePositionRaw;
        internal static HashSet<int> pendingMouseUp = new HashSet<int>();
        private static HashSet<int> mouseUp = new HashSet<int>();
        internal static HashSet<KeyCode> pendingKeyUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keyUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mousePositionRaw; } }
        /// <summary>
        /// No touches are ever reported here, unlike Unity on a touch device.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }

        /// <summary>True during the frame after the host pressed the key (EngineHost.PressKey).</summary>
        public static bool GetKeyUp(KeyCode key) { return keyUp.Contains(key); }

        internal static void BeginFrame()
        {
            mouseUp = pendingMouseUp;
            pendingMouseUp = new HashSet<int>();
            keyUp = pendingKeyUp;
            pendingKeyUp = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            mouseUp.Clear();
            keyUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            pendingMouseUp.Clear();
            pendingKeyUp.Clear();
            mousePositionRaw = Vector3.zero;
        }
    }

    /// <summary>No on-screen keyboard here: callers take their desktop path.</summary>
    public class TouchScreenKeyboard
    {
        public static bool isSupported { get { return false; } }
        public static bool visible { get { return false; } }
        public string text { get; set; } = "";
        /// <summary>
        /// done and wasCanceled are both true from the start, so an opened keyboard reads as closed
        /// and cancelled at once; Unity's stays open until the user finishes or cancels.
        /// </summary>
        public bool done { get { return true; } }
        public bool wasCanceled { get { return true; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
        {
            return new TouchScreenKeyboard { text = text ?? "" };
        }
    }

    /// <summary>Orthographic camera: screen/world mapping from orthographicSize and the Screen size.</summary>
    public class Camera : Behaviour
    {
        internal static Camera defaultCamera;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The first enabled camera tagged MainCamera, else a default camera outside the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponents<Camera>().FirstOrDefault(x => x.enabled);
                        if (c != null)
                        {
                            return c;
                        }
                    }
                }
                // Where Unity returns null when no enabled camera is tagged MainCamera, this stub
                // builds a default camera once, at z = -10, and hands back that same one on later
                // calls.
                if (defaultCamera == null)
                {
                    GameObject go = new GameObject("Main Camera", false);
                    go.tag = "MainCamera";
                    go.transform.position = new Vector3(0f, 0f, -10f);
                    defaultCamera = go.AddComponent<Camera>();
                }
                return defaultCamera;
            }
        }

        public int pixelHeight { get { return Screen.height; } }

        private float Unit { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / Unit + Screen.width / 2f, (w.y - c.y) / Unit + Screen.height / 2f, w.z - c.z);
        }
    }

    /// <summary>The Java bridge: never throws; objects answer non-null, strings a fixed id.</summary>
    public class AndroidJavaObject
    {
        public const string FixedId = "00:00:00:00:00:00";
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        private static T Answer<T>(string member)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)FixedId;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(member);
            }
            // Any other type, such as int or bool, answers its default value (0, false).
            return default(T);
        }

        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    /// <summary>Real HTTP (GET, or form POST), done when constructed. Only loopback hosts are reached.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                Uri uri = new Uri(url);
                // A host that is not loopback fails at once with this fixed error and no request
                // is sent, while Unity's WWW would contact it.
                if (!uri.IsLoopback)
                {
                    error = "Cannot resolve destination host";
                    return;
                }
                HttpRequestMessage req = form == null
                    ? new HttpRequestMessage(HttpMethod.Get, uri)
                    : new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(form.fields) };
                using (HttpResponseMessage resp = client.Send(req))
                using (MemoryStream ms = new MemoryStream())
                {
                    resp.Content.ReadAsStream().CopyTo(ms);
                    bytes = ms.ToArray();
                    text = Encoding.UTF8.GetString(bytes);
                    if (!resp.IsSuccessStatusCode)
                    {
                        error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// Always true, because the constructor finishes the whole request before returning;
        /// Unity's WWW works in the background and is yielded on until it is done.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];

        /// <summary>Form encoding: '+' for spaces, %XX for the rest.</summary>
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public void Dispose() { }
    }

    /// <summary>Assets shipped as JSON: <c>Resources/PATH.json</c> next to the program.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// A new instance of the JSON's "$type" (or the requested type) with its serialized fields filled
        /// (field names as written); null when there is no such file.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found;
            if (cache.TryGetValue(path, out found))
            {
                return systemTypeInstance.IsInstanceOfType(found) ? found : null;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                Type type = systemTypeInstance;
                JsonElement typeName;
                if (doc.RootElement.TryGetProperty("$type", out typeName))
                {
                    type = FindType(typeName.GetString()) ?? type;
                }
                if (type.IsAbstract || type == typeof(Object) || !typeof(Object).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Resources.Load: no concrete type for '" + path + "'.");
                    return null;
                }
                Object obj = (Object)Serialization.New(type);
                Fill(obj, doc.RootElement);
                obj.name = Path.GetFileName(path);
                ScriptableObject.Wake(obj);
                cache[path] = obj;
                return systemTypeInstance.IsInstanceOfType(obj) ? obj : null;
            }
        }

        /// <summary>
        /// Returns an empty operation and leaves the cache as it is, so loaded assets are never
        /// dropped; Unity unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        private static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name);
                    if (t != null)
                    {
                        return t;
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {
                }
            }
            return null;
        }

        private static void Fill(object target, JsonElement json)
        {
            foreach (System.Reflection.FieldInfo f in Serialization.Fields(target.GetType()))
            {
                JsonElement v;
                if (json.TryGetProperty(f.Name, out v))
                {
                    f.SetValue(target, FromJson(v, f.FieldType));
                }
            }
        }

        private static object FromJson(JsonElement e, Type t)
        {
            // Fields typed as a UnityEngine.Object are always left null, whatever the JSON holds,
            // whereas Unity restores such references to other assets.
            if (e.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(t))
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (t == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            }
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
            {
                return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t.IsPrimitive)
            {
                return Convert.ChangeType(e.GetInt64(), t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                Array arr = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    arr.SetValue(FromJson(item, t.GetElementType()), i++);
                }
                return arr;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(FromJson(item, t.GetGenericArguments()[0]));
                }
                return list;
            }
            object inst = Serialization.New(t);
            Fill(inst, e);
            return inst;
        }
    }

    public static class Social
    {
        /// <summary>The platform everything forwards to: Unity's local one until another is activated (by the sign-in stand-in).</summary>
        public static SocialPlatforms.ISocialPlatform Active { get; set; } = new SocialPlatforms.Local();

        public static SocialPlatforms.ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    using System;

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>
    /// Unity's default platform: its local user signs in at once; reports are refused (logged,
    /// called back false) until then; the UIs are logged.
    /// </summary>
    public class Local : ISocialPlatform, ILocalUser
    {
        private bool authenticated;

        public ILocalUser localUser { get { return this; } }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback) { Report("score " + score + " on " + board, callback); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Report("achievement " + achievementID + " at " + progress + "%", callback); }
        public void ShowAchievementsUI() { Debug.Log("Local social platform: show achievements"); }
        public void ShowLeaderboardUI() { Debug.Log("Local social platform: show leaderboards"); }

        private void Report(string report, Action<bool> callback)
        {
            Debug.Log("Local social platform: " + report + (authenticated ? "" : " refused, no user signed in"));
            callback(authenticated);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using System;
    using System.Collections.Generic;

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>Runs the builder the host registered for a scene name, at the start of the next frame.</summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = pending[0];
                pending.RemoveAt(0);
                if (load.Value == LoadSceneMode.Single)
                {
                    Engine.DestroyRoots();
                }
                try
                {
                    builders[load.Key]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Present so that <c>using UnityEngine.UI;</c> compiles; the game's own global Button is used.</summary>
    public class Graphic : UnityEngine.Behaviour
    {
    }
}
