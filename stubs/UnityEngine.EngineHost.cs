// Stand-in for the Unity engine (UnityEngine): the player loop. Unity runs frames, sends the
// messages, steps coroutines and physics, and loads scenes from its editor files; here a host
// (example/ or a test) registers scenes and prefabs as code and calls Frame() for each 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int buildingAssets;
        static int loading;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static List<Action> later = new List<Action>();
        static string pendingScene;
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static string projectRoot;

        /// <summary>Every line Debug.Log wrote since the last Reset, for a test to read.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>How many exceptions the scripts threw since the last Reset (Unity logs and goes on).</summary>
        public static int Errors;

        /// <summary>The folder that holds Assets/ and stubs/: GAME_DATA_PATH, else found upwards from here.</summary>
        public static string ProjectRoot
        {
            get
            {
                if (projectRoot != null)
                    return projectRoot;
                string setting = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(setting))
                    return projectRoot = Path.GetFullPath(setting);
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && Directory.Exists(Path.Combine(d.FullName, "stubs")))
                            return projectRoot = d.FullName;
                return projectRoot = Directory.GetCurrentDirectory();
            }
        }

        /// <summary>The scene's root objects and those kept across loads.</summary>
        public static GameObject[] Roots { get { return roots.ToArray(); } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Builds a prefab: what build creates stays out of the scene and gets no messages.</summary>
        public static GameObject Prefab(string resourcesPath, Func<GameObject> build)
        {
            buildingAssets++;
            GameObject go;
            try
            {
                go = build();
            }
            finally
            {
                buildingAssets--;
            }
            if (resourcesPath != null)
                prefabs[resourcesPath] = go;
            return go;
        }

        /// <summary>Loads a scene now, as at the end of a frame.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = name;
            LoadPendingScene();
        }

        public static void Later(Action action) { later.Add(action); }

        /// <summary>Forgets every object, scene, prefab and clock; PlayerPrefs are read again from the save folder.</summary>
        public static void Reset()
        {
            // As when the player stops: every object goes, so the scripts' singletons compare == null.
            foreach (GameObject go in roots.ToArray())
                Guard(() => DestroyTree(go));
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            scenes.Clear();
            prefabs.Clear();
            destroys.Clear();
            later.Clear();
            Physics.Clear();
            Log.Clear();
            Errors = 0;
            pendingScene = null;
            buildingAssets = loading = 0;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.Clear();
            EventSystems.EventSystem.current = null;
            Application.loadedLevelName = "";
            PlayerPrefs.Unload();
            projectRoot = null;
        }

        public static void Touch(TouchPhase phase) { Input.Type(phase); }

        /// <summary>Clicks a button as a finger on the screen would: false when it is not there to click.</summary>
        public static bool Click(GameObject go)
        {
            if (!go || !go.activeInHierarchy)
                return false;
            UI.Button button = go.GetComponent<UI.Button>();
            if (!button || !button.enabled || !button.interactable)
                return false;
            EventSystems.EventSystem.Current().SetSelectedGameObject(go);
            Guard(() => button.onClick.Invoke());
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isLive)
                    Send(b, "OnApplicationPause", paused);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>One frame of 1/60 s: Start, Update, coroutines, FixedUpdate, physics, destroys, scene load.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            List<Action> now = later;
            later = new List<Action>();
            foreach (Action a in now)
                Guard(a);

            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour b in snapshot)
            {
                if (b.isLive && !b.startSent)
                {
                    b.startSent = true;
                    StartMessage(b, "Start");
                }
            }
            foreach (MonoBehaviour b in snapshot)
                if (b.isLive && b.startSent)
                    Send(b, "Update");
            StepCoroutines();
            // Unity runs FixedUpdate and the physics step before Update, zero or more times per
            // frame; here both run exactly once per frame, after Update and the coroutines.
            foreach (MonoBehaviour b in snapshot)
                if (b.isLive && b.startSent)
                    Send(b, "FixedUpdate");
            Physics.Step();
            foreach (MonoBehaviour b in snapshot)
                if (b.isLive && b.startSent)
                    Send(b, "LateUpdate");
            RunDestroys();
            LoadPendingScene();
            Input.EndFrame();
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        static void LoadPendingScene()
        {
            if (pendingScene == null)
                return;
            string name = pendingScene;
            pendingScene = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in roots.ToArray())
                if (!go.keepOnLoad)
                    DestroyNow(go);
            Application.loadedLevelName = name;
            loading++;
            try
            {
                build();
            }
            finally
            {
                loading--;
            }
            foreach (GameObject go in roots.ToArray())
                Refresh(go);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                AddTree(root, all);
            return all;
        }

        static void AddTree(GameObject go, List<GameObject> all)
        {
            if (go.destroyed)
                return;
            all.Add(go);
            foreach (Transform child in go.transform.children)
                AddTree(child.gameObject, all);
        }

        internal static void Register(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
                behaviours.Add(b);
        }

        /// <summary>After a change of active state, enabled state or parent: Awake, OnEnable, OnDisable as due.</summary>
        internal static void Refresh(GameObject go)
        {
            if (loading > 0 || buildingAssets > 0 || go.isAsset || go.destroyed)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed)
                    continue;
                if (active && !b.awakeSent)
                {
                    b.awakeSent = true;
                    StartMessage(b, "Awake");
                    if (go.destroyed || !go.activeInHierarchy)
                        return;
                }
                bool shouldLive = active && b.enabled && !b.destroyed;
                if (shouldLive && !b.isLive)
                {
                    b.isLive = true;
                    Send(b, "OnEnable");
                }
                else if (!shouldLive && b.isLive)
                {
                    b.isLive = false;
                    if (!active)
                        b.StopAllCoroutines();
                    Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static MethodInfo FindMessage(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (messageCache.TryGetValue(key, out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length == args)
                    {
                        m = candidate;
                        break;
                    }
            messageCache[key] = m;
            return m;
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMessage(b.GetType(), message, args.Length);
            if (m == null)
                return;
            Guard(() =>
            {
                object result = m.Invoke(b, args);
                if (result is IEnumerator)
                    b.StartCoroutine((IEnumerator)result);
            });
        }

        static void StartMessage(MonoBehaviour b, string message) { Send(b, message); }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.isLive)
                    Send(b, message, arg);
            }
        }

        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                Errors++;
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        // Runs a coroutine until it waits: a plain value waits a frame, WaitForSeconds simulated time,
        // a nested routine its end, a Coroutine the end of that one.
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.done = true;
                    Guard(() => { throw e; });
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)current);
                    continue;
                }
                co.waitFor = current;
                co.waitFrame = Time.frameCount;
                if (current is WaitForSeconds)
                    co.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
                break;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitFor is WaitForSeconds)
                return Time.time >= co.waitUntil - 1E-4f;
            if (co.waitFor is Coroutine)
                return ((Coroutine)co.waitFor).done;
            // A yielded null, or any value not handled above, resumes in the next frame; Unity
            // resumes WaitForEndOfFrame at the end of the same frame.
            return Time.frameCount > co.waitFrame;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                MonoBehaviour owner = co.owner;
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co))
                    Step(co);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour b in behaviours)
                if (b.coroutines.Count > 0)
                    b.coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float when)
        {
            destroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (Time.time < d.Value - 1E-4f)
                    continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                Transform t = go.transform;
                if (t.parentValue != null)
                    t.parentValue.children.Remove(t);
                else
                    roots.Remove(go);
                DestroyTree(go);
                return;
            }
            Component c = obj as Component;
            // Unity refuses to destroy a Transform and logs an error; here a Transform, like any
            // Object that is neither a GameObject nor another Component, is only marked destroyed.
            if (c != null && !(c is Transform))
                DestroyComponent(c);
            else
                obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform))
                    DestroyComponent(c);
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                if (b.isLive)
                {
                    b.isLive = false;
                    Send(b, "OnDisable");
                }
                if (b.awakeSent)
                    Send(b, "OnDestroy");
                b.StopAllCoroutines();
                behaviours.Remove(b);
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed 1/60 s here, as are smoothDeltaTime and fixedDeltaTime; Unity measures deltaTime
        /// from real frame times, and its fixedDeltaTime defaults to 0.02 s.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float smoothDeltaTime { get { return 1f / 60f; } }
        public static float fixedDeltaTime { get { return 1f / 60f; } }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    // Touches the host types in: a typed phase shows in the next frame; a began touch stays down as
    // stationary until an ended one lifts it.
    public static class Input
    {
        static readonly List<TouchPhase> typed = new List<TouchPhase>();
        static bool down;
        static TouchPhase phase;

        internal static void Type(TouchPhase p)
        {
            typed.Add(p);
            if (p == TouchPhase.Began)
                EventSystems.EventSystem.Current().SetSelectedGameObject(null);
        }

        internal static void Clear()
        {
            typed.Clear();
            down = false;
        }

        internal static void BeginFrame()
        {
            if (typed.Count > 0)
            {
                phase = typed[0];
                typed.RemoveAt(0);
                down = true;
            }
            else if (down)
            {
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                    down = false;
                else
                    phase = TouchPhase.Stationary;
            }
        }

        internal static void EndFrame()
        {
            if (down && (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) && typed.Count == 0)
                down = false;
        }

        /// <summary>
        /// At most one touch exists in this stub; Unity counts every finger on the screen.
        /// </summary>
        public static int touchCount { get { return down ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (!down || index != 0)
                throw new ArgumentException("Index out of bounds.");
            return new Touch { phase = phase };
        }
    }
}
