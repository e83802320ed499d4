// Part of the Unity engine stand-in: the player loop. It keeps the live objects, sends the
// lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy, OnApplicationQuit) as Unity does, runs Invoke calls and coroutines, destroys objects
// at the end of the frame and loads scenes through the builders the player registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's host API, used by the player (example/): register scene and prefab builders,
    /// run frames, reset between runs.
    /// </summary>
    public static class Engine
    {
        /// <summary>Length of one frame in unscaled seconds.</summary>
        public const float FrameTime = 1f / 60f;

        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        // Resources paths are case-insensitive, as Unity's are.
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> toDestroyLater = new List<KeyValuePair<float, Object>>();
        static readonly List<GameObject> toWake = new List<GameObject>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly Dictionary<(Type, string), Action<Component>> messageCache = new Dictionary<(Type, string), Action<Component>>();
        static readonly List<Exception> exceptions = new List<Exception>();

        static int suspended;
        static int prefabBuilding;
        static bool inFrame;
        static string sceneToLoad;
        static AsyncOperation sceneOperation;
        static bool quitRequested;

        /// <summary>Exceptions thrown by the scripts' callbacks (logged and swallowed, as Unity does).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

        /// <summary>True once Application.Quit has been carried out.</summary>
        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>A prefab that Resources.Load(path) gives; built on first use and kept.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; }

        public static IEnumerable<string> PrefabPaths { get { return prefabBuilders.Keys; } }

        /// <summary>Builds a prefab asset: its objects are never awake, found or updated.</summary>
        public static GameObject MakePrefab(Func<GameObject> build)
        {
            prefabBuilding++;
            suspended++;
            try { return build(); }
            finally { prefabBuilding--; suspended--; }
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabCache.TryGetValue(path, out GameObject cached) && cached != null) return cached;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            GameObject prefab = MakePrefab(build);
            prefabCache[path] = prefab;
            return prefab;
        }

        /// <summary>Forgets every object and all time and input, as a new start of the program does.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            foreach (GameObject p in prefabCache.Values) if (!ReferenceEquals(p, null)) MarkDestroyed(p);
            objects.Clear(); behaviours.Clear(); toStart.Clear(); toDestroy.Clear(); toDestroyLater.Clear();
            toWake.Clear(); invocations.Clear(); prefabCache.Clear(); exceptions.Clear();
            Coroutines.Clear();
            suspended = 0; prefabBuilding = 0; inFrame = false;
            sceneToLoad = null; sceneOperation = null; quitRequested = false; HasQuit = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            SceneManager.Reset();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (!go.destroyed && !go.isPrefab) yield return go;
            }
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours() { return behaviours.Where(b => !b.destroyed).ToArray(); }

        internal static void Register(GameObject go)
        {
            go.isPrefab = prefabBuilding > 0;
            if (go.isPrefab) return;
            objects.Add(go);
            if (suspended > 0) toWake.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.isPrefab) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (suspended > 0) { toWake.Add(go); return; }
            if (go.activeInHierarchy) WakeComponent(c);
        }

        internal static void BeginSuspend() { suspended++; }

        internal static void EndSuspend()
        {
            if (--suspended > 0) return;
            while (toWake.Count > 0)
            {
                GameObject[] batch = toWake.Distinct().ToArray();
                toWake.Clear();
                foreach (GameObject go in batch)
                    if (!go.destroyed && go.activeInHierarchy) Wake(go);
            }
        }

        /// <summary>Awake and OnEnable for the components of an object that is active in the hierarchy, then its children.</summary>
        static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                WakeComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Wake(child.gameObject);
        }

        static void WakeComponent(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enabledSent && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
                if (c is MonoBehaviour mb && !mb.started) toStart.Add(mb);
            }
        }

        /// <summary>OnDisable for what was enabled in a hierarchy that stopped being active; its coroutines stop.</summary>
        static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, r => true);
                if (c.enabledSent)
                {
                    c.enabledSent = false;
                    Send(c, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.isPrefab || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (!now) Sleep(go);
            else if (suspended > 0) toWake.Add(go);
            else Wake(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go == null || go.isPrefab || !b.awoken || !go.activeInHierarchy) return;
            if (b.enabled && !b.enabledSent)
            {
                b.enabledSent = true;
                Send(b, "OnEnable");
                if (b is MonoBehaviour mb && !mb.started) toStart.Add(mb);
            }
            else if (!b.enabled && b.enabledSent)
            {
                b.enabledSent = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>Calls a script's message method if it has one; an exception is logged, as Unity does.</summary>
        internal static void Send(Component c, string message, object arg = null, bool hasArg = false)
        {
            if (!(c is MonoBehaviour)) return;
            try
            {
                if (hasArg)
                {
                    MethodInfo m = FindMethod(c.GetType(), message, 1);
                    if (m != null) m.Invoke(c, new[] { arg });
                    return;
                }
                Action<Component> call = Message(c.GetType(), message);
                if (call != null) call(c);
            }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            catch (Exception e) { Log(e); }
        }

        internal static void Log(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        static Action<Component> Message(Type type, string name)
        {
            var key = (type, name);
            if (messageCache.TryGetValue(key, out Action<Component> call)) return call;
            MethodInfo m = FindMethod(type, name, 0);
            if (m != null && m.ReturnType == typeof(void))
            {
                ParameterExpression p = Expression.Parameter(typeof(Component));
                call = Expression.Lambda<Action<Component>>(Expression.Call(Expression.Convert(p, type), m), p).Compile();
            }
            else if (m != null)
            {
                MethodInfo mi = m;
                // A message method that returns a value is invoked and its result dropped. So a
                // Start declared as IEnumerator never runs its body, unlike Unity, which starts
                // such a Start as a coroutine.
                call = c => mi.Invoke(c, null);
            }
            messageCache[key] = call;
            return call;
        }

        /// <summary>The instance method of that name (any access, from the most derived type up), with the given parameter count or any.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters = -1)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && (parameters < 0 || x.GetParameters().Length == parameters));
                if (m != null) return m;
            }
            return null;
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (t > 0f) toDestroyLater.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && !go.isPrefab) Sleep(go);
                SendDestroy(go);
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                MarkTree(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform does nothing here and gives no message. Unity refuses it
                // too, but logs an error saying to destroy the GameObject instead.
                if (c is Transform) return;
                if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, r => true);
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken) Send(c, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray())
                SendDestroy(child.gameObject);
        }

        static void MarkTree(GameObject go)
        {
            MarkDestroyed(go);
            foreach (Transform child in go.transform.children) MarkTree(child.gameObject);
        }

        // ---- Invoke ----

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = target, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        static void InvokePass()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.target == null) { invocations.Remove(i); continue; }
                if (!invocations.Contains(i) || !i.target.gameObject.activeInHierarchy || Time.time < i.due) continue;
                if (i.repeat > 0f) do i.due += i.repeat; while (i.due <= Time.time);
                else invocations.Remove(i);
                Send(i.target, i.method);
            }
        }

        // ---- Scenes ----

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder for it.");
                return;
            }
            sceneToLoad = name;
            sceneOperation = operation;
            if (!inFrame) LoadPendingScene();
        }

        static void LoadPendingScene()
        {
            string name = sceneToLoad;
            AsyncOperation operation = sceneOperation;
            sceneToLoad = null;
            sceneOperation = null;
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null && !g.keptAcrossScenes).ToArray())
                DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            Scene scene = SceneManager.SetActive(name);
            suspended++;
            try { sceneBuilders[name](); }
            finally { EndSuspend(); }
            if (operation != null) operation.done = true;
            SceneManager.RaiseSceneLoaded(scene);
        }

        // ---- Quit ----

        internal static void RequestQuit()
        {
            quitRequested = true;
            if (!inFrame) Quit();
        }

        static void Quit()
        {
            quitRequested = false;
            if (HasQuit) return;
            HasQuit = true;
            // Only OnApplicationQuit is sent, and the objects stay live with no OnDisable or
            // OnDestroy after it. Unity, by contrast, goes on to destroy the objects when the
            // application quits.
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.gameObject.activeInHierarchy) Send(b, "OnApplicationQuit");
        }

        // ---- The frame ----

        /// <summary>Runs one frame of 1/60 s: Start, the physics steps with FixedUpdate, Update, Invoke calls, coroutines, LateUpdate, then the end of the frame (destroys, a scene load, quitting).</summary>
        public static void RunFrame() { RunFrame(null); }

        /// <summary>Runs one frame; the player's input events (clicks) happen at the start of its Update pass, as the event system's do.</summary>
        public static void RunFrame(Action inputEvents)
        {
            if (HasQuit) return;
            inFrame = true;
            try
            {
                // Each frame is begun with the constant FrameTime of 1/60 s. Unity instead uses
                // the real time the frame took.
                Time.BeginFrame(FrameTime);
                Input.BeginFrame();
                StartPass();
                while (Time.NextFixedStep())
                {
                    StartPass();
                    Pass("FixedUpdate");
                    Physics.Step();
                }
                StartPass();
                if (inputEvents != null)
                {
                    try { inputEvents(); }
                    catch (TargetInvocationException e) { Log(e.InnerException); }
                    catch (Exception e) { Log(e); }
                }
                Pass("Update");
                InvokePass();
                Coroutines.Pass();
                Pass("LateUpdate");
                EndOfFrame();
                Input.EndFrame();
            }
            finally { inFrame = false; }
            if (quitRequested) Quit();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++) RunFrame();
        }

        /// <summary>Runs frames for that many seconds of the player's clock (frames of 1/60 s).</summary>
        public static void RunSeconds(float seconds) { RunFrames(Mathf.RoundToInt(seconds / FrameTime)); }

        static void StartPass()
        {
            while (toStart.Count > 0)
            {
                MonoBehaviour[] batch = toStart.ToArray();
                toStart.Clear();
                foreach (MonoBehaviour mb in batch) EnsureStarted(mb);
            }
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy || !mb.awoken) return;
            mb.started = true;
            Send(mb, "Start");
        }

        static void Pass(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.enabled || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.started) EnsureStarted(mb);
                if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                if (Message(mb.GetType(), message) != null) Send(mb, message);
            }
        }

        static void EndOfFrame()
        {
            foreach (KeyValuePair<float, Object> later in toDestroyLater.ToArray())
                if (Time.time >= later.Key)
                {
                    toDestroyLater.Remove(later);
                    if (!toDestroy.Contains(later.Value)) toDestroy.Add(later.Value);
                }
            DestroyPending();
            if (sceneToLoad != null)
            {
                LoadPendingScene();
                // What the new scene's Awake destroyed (a duplicate singleton) goes before the next frame.
                DestroyPending();
            }
        }

        static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}
