// A stand-in for the Unity engine's player loop and its static services (time, input, scenes,
// resources, saved preferences). Engine is this stand-in's own face to the host program, which
// plays Unity's part: it registers the scenes, runs the frames and feeds the input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Object> Destroys = new List<Object>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Object[]> Assets = new Dictionary<string, Object[]>();
        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();
        private static string _pendingScene;

        public static readonly string[] LayerNames = "Default,TransparentFX,Ignore Raycast,,Water,UI".Split(',').Concat(new string[26]).ToArray();
        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static int Exceptions { get; private set; }

        public static void RegisterScene(string name, Action build) => Scenes[name] = build;

        /// <summary>
        /// What Resources.Load and LoadAll give for that path.
        /// </summary>
        public static void AddResource(string path, params Object[] assets) => Assets[path] = assets;

        internal static Object[] LoadResources(string path)
        {
            if (!Assets.TryGetValue(path, out Object[] assets))
            {
                // A path nothing was registered under gets a blank object, taken out of the
                // scene's list so scene changes and Clear leave it alone, and cached for later
                // calls; Unity's Resources.Load gives null there and LoadAll an empty array.
                var blank = new GameObject(path);
                Objects.Remove(blank);
                Assets[path] = assets = new Object[] { blank };
            }
            return assets;
        }

        public static void KeyDown(KeyCode key) => Input.Keys.Add(key);
        public static void ButtonDown(string button) => Input.Buttons.Add(button);
        public static void Axis(string axis, float value) => Input.Axes[axis] = value;

        /// <summary>
        /// Destroys every object, those kept across loads too, and forgets the frame's input and a
        /// request to quit.
        /// </summary>
        public static void Clear()
        {
            QuitRequested = false;
            foreach (GameObject go in Objects.Where(go => go.transform.parent == null).ToList()) DestroyNow(go);
            Destroys.Clear();
            Touching.Clear();
            _pendingScene = null;
            Input.Clear();
        }

        internal static void RequestScene(string name) => _pendingScene = name;

        internal static void LogException(Exception e)
        {
            Exceptions++;
            Console.Error.WriteLine(e);
        }

        /// <summary>
        /// One frame: the pending scene load, Start, Update, coroutines, LateUpdate, trigger
        /// contacts, OnRenderImage, the frame's destroys; then the frame's input is cleared.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            if (_pendingScene != null) LoadScene();
            List<MonoBehaviour> behaviours;
            while ((behaviours = Running().Where(b => !b._started).ToList()).Count > 0)
                foreach (MonoBehaviour b in behaviours)
                    if (b._onEnabled && !b._started)
                    {
                        b._started = true;
                        b.Send("Start");
                    }
            behaviours = Running().Where(b => b._started).ToList();
            Call(behaviours, "Update");
            foreach (MonoBehaviour b in behaviours) if (b._onEnabled) b.StepCoroutines();
            Call(behaviours, "LateUpdate");
            foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>()) source.Advance(deltaTime);
            Triggers();
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                foreach (MonoBehaviour b in camera.gameObject.Components.OfType<MonoBehaviour>().ToList())
                    if (b._onEnabled) b.Send("OnRenderImage", new RenderTexture(), new RenderTexture());
            List<Object> destroys = Destroys.ToList();
            Destroys.Clear();
            foreach (Object obj in destroys) DestroyNow(obj);
            Input.Clear();
        }

        private static IEnumerable<MonoBehaviour> Running() =>
            Objects.Where(go => go._activeCached).SelectMany(go => go.Components).OfType<MonoBehaviour>().Where(b => b._onEnabled);

        private static void Call(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
                if (b._onEnabled) b.Send(message);
        }

        private static void LoadScene()
        {
            SceneName = _pendingScene;
            _pendingScene = null;
            foreach (GameObject go in Objects.Where(go => go.transform.parent == null && !go._keep).ToList()) DestroyNow(go);
            Scenes[SceneName]();
        }

        internal static void QueueDestroy(Object obj) => Destroys.Add(obj);

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.Components.ToList()) DestroyNow(c);
                go.transform.Detach();
                Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    b.Activate(false);
                    if (b._awoken) b.Send("OnDestroy");
                }
                c._gameObject.Components.Remove(c);
            }
            obj._destroyed = true;
        }

        /// <summary>
        /// Brings Awake, OnEnable and OnDisable up to date below go after its own active flag or
        /// its parent changed.
        /// </summary>
        internal static void UpdateActivation(GameObject go)
        {
            Transform parent = go.transform.parent;
            bool active = go.activeSelf && (parent == null || parent.gameObject._activeCached);
            if (active == go._activeCached) return;
            go._activeCached = active;
            foreach (Behaviour b in go.Components.OfType<Behaviour>().ToList()) b.Activate(active);
            foreach (Transform child in go.transform.Children.ToList()) UpdateActivation(child.gameObject);
        }

        /// <summary>
        /// Copies the object with its children and components. Fields of the engine's own
        /// components are copied, and of scripts those that are serialized; references to objects
        /// inside the original point at their copies.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent);
            UpdateActivation(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            copy._activeCached = false;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.Components.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParentSilently(copy.transform);
            }
            return copy;
        }

        private static readonly Assembly EngineAssembly = typeof(Engine).Assembly;

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).SetEnabledSilently(b.enabled);
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == EngineAssembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized || f.IsNotSerialized || f.IsInitOnly) continue;
                    // Only Object references and arrays of them are remapped; lists and other
                    // class instances end up shared between original and copy, where Unity's
                    // Instantiate gives the copy its own serialized copies.
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Each frame, two active colliders that start to overlap, one of them a trigger and one
        /// of them with a Rigidbody, send OnTriggerEnter to both objects.
        /// </summary>
        private static void Triggers()
        {
            // Overlap is tested on bounding boxes, not collider shapes, and only OnTriggerEnter is
            // sent; Unity's physics also sends OnTriggerStay and OnTriggerExit, which no script
            // gets here.
            var colliders = Object.FindObjectsOfType<Collider>().Select(c => (c, b: c.bounds)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var (a, ab) in colliders.Where(p => p.c.GetComponent<Rigidbody>() != null))
                foreach (var (b, bb) in colliders)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger) || !ab.Intersects(bb)) continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (!now.Add(pair) || Touching.Contains(pair)) continue;
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
            Touching.Clear();
            Touching.UnionWith(now);
        }

        private static void Send(Collider to, string message, Collider other)
        {
            if (to._destroyed) return;
            foreach (MonoBehaviour b in to._gameObject.Components.OfType<MonoBehaviour>().ToList())
                if (b._onEnabled) b.Send(message, other);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode
    {
        None,
        Escape,
        R
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> Buttons = new HashSet<string>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => Keys.Contains(key);
        public static bool GetButtonDown(string buttonName) => Buttons.Contains(buttonName);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0;

        internal static void Clear()
        {
            Keys.Clear();
            Buttons.Clear();
            Axes.Clear();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, which reports the actual window or screen.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class QualitySettings
    {
        private static int _level = 5;

        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = index;
    }

    public static class Application
    {
        /// <summary>
        /// Only sets a flag for the host to read; Unity closes a built player here.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        /// <summary>
        /// The asset the host registered under that path, else a blank object named after it.
        /// </summary>
        public static Object Load(string path) => Engine.LoadResources(path)[0];

        public static T[] LoadAll<T>(string path) where T : Object
        {
            T[] assets = Engine.LoadResources(path).OfType<T>().ToArray();
            // Asked for audio at an unknown path, this stub registers and returns a 0.1 s clip of
            // 4410 samples at 44100 Hz, where Unity returns an empty array.
            if (assets.Length == 0 && typeof(T) == typeof(AudioClip))
                Engine.AddResource(path, assets = new T[] { (T)(Object)AudioClip.Create(path, 4410, 1, 44100, false) });
            return assets;
        }
    }

    /// <summary>
    /// Kept in memory; with a file set, read from it at start and written by Save as key=value
    /// lines.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        private static string _file;

        public static void UseFile(string path)
        {
            _file = path;
            Values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) Values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key) => int.TryParse(GetString(key), out int v) ? v : 0;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            // Nothing reaches disk without a file set and a Save call; Unity also writes the
            // preferences when the application quits.
            if (_file != null) File.WriteAllLines(_file, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// The mode is ignored, so an additive load also destroys every root object not kept across
    /// loads, unlike Unity; a name never registered makes the next Frame throw rather than log an
    /// error.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the start of the next frame; the last call in a frame wins.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.RequestScene(sceneName);
    }
}
