// Stand-in for the Unity engine (not Unity itself): the player loop that the host program drives.
// The host registers scene builders, loads scenes, runs frames and feeds input through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string name;
            public object wait;
            public int frame;
            public float resumeAt;
        }

        private sealed class Pending
        {
            public MonoBehaviour owner;
            public Object target;
            public string method;
            public float due;
        }

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Pending> invokes = new List<Pending>();
        private static readonly List<Pending> destroys = new List<Pending>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<GameObject> building;
        private static string pendingScene;
        private static AsyncOperation pendingAsync;

        /// <summary>Every line written through Debug since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Name of the scene loaded last.</summary>
        public static string ActiveScene { get; private set; }

        public static IEnumerable<GameObject> Objects
        {
            get
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (!go.destroyed)
                    {
                        yield return go;
                    }
                }
            }
        }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return name != null && scenes.ContainsKey(name);
        }

        /// <summary>Destroys every object and clears time, input, logs and cached resources.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics.pairs.Clear();
            pendingScene = null;
            pendingAsync = null;
            ActiveScene = null;
            QuitRequested = false;
            Time.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Input.axes.Clear();
            InputAction.ClearAll();
            Resources.cache.Clear();
            PlayerPrefs.Reload();
            Log.Clear();
        }

        /// <summary>Finds a live object by name, active ones first.</summary>
        public static GameObject Find(string name)
        {
            GameObject inactive = null;
            foreach (GameObject go in Objects)
            {
                if (go.name == name)
                {
                    if (go.activeInHierarchy)
                    {
                        return go;
                    }
                    inactive = inactive ?? go;
                }
            }
            return inactive;
        }

        /// <summary>Mouse movement for the next frame: the "Look" action and the legacy mouse axes.</summary>
        public static void Look(float dx, float dy)
        {
            InputAction.Queue("Look", new Vector2(dx, dy), false);
            Input.next["Mouse X"] = dx;
            Input.next["Mouse Y"] = dy;
        }

        /// <summary>Presses an Input System action for the next frame.</summary>
        public static void Press(string actionName)
        {
            InputAction.Queue(actionName, Vector2.zero, true);
        }

        /// <summary>Runs single frames one after another, as fast as possible.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames for up to the given game seconds, stopping early once until holds. Paced frames
        /// wait for the wall clock, so game time and network waits agree.
        /// </summary>
        public static bool Run(float seconds, Func<bool> until = null, bool paced = false)
        {
            Stopwatch clock = Stopwatch.StartNew();
            int frames = (int)Math.Ceiling(seconds / Time.step);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                if (until != null && until())
                {
                    return true;
                }
                if (paced)
                {
                    int ahead = (int)(i * Time.step * 1000f - clock.ElapsedMilliseconds);
                    if (ahead > 0)
                    {
                        Thread.Sleep(ahead);
                    }
                }
                Frame();
            }
            return until != null && until();
        }

        private static void Frame()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                SwitchScene(name);
            }
            Time.Advance();
            Input.NextFrame();
            InputAction.NextFrame();

            foreach (Behaviour b in Components<Behaviour>())
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            // Physics steps exactly once per frame, before Update, while Unity steps it on its own
            // fixed timestep, zero or more times per frame.
            Physics.Simulate();
            foreach (Behaviour b in Components<Behaviour>())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Call(b, "Update", null);
                }
            }
            foreach (Pending p in invokes.ToArray())
            {
                if (Time.time >= p.due && invokes.Remove(p) && Object.IsAlive(p.owner))
                {
                    Call(p.owner, p.method, null);
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r))
                {
                    continue;
                }
                if (!Object.IsAlive(r.owner) || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (Ready(r))
                {
                    Advance(r);
                }
            }
            if (pendingAsync != null && pendingAsync.allowSceneActivation)
            {
                AsyncOperation op = pendingAsync;
                pendingAsync = null;
                SwitchScene(op.sceneName);
                op.done = true;
            }
            foreach (Pending p in destroys.ToArray())
            {
                if (Time.time >= p.due && destroys.Remove(p))
                {
                    DestroyNow(p.target);
                }
            }
        }

        /// <summary>Every component of type T on the live objects, in creation order.</summary>
        internal static List<T> Components<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is T found)
                    {
                        list.Add(found);
                    }
                }
            }
            return list;
        }

        // ---------- Scenes ----------

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static AsyncOperation RequestSceneAsync(string name)
        {
            // One async load at a time: a new request replaces the pending one, whose operation
            // then never reports done, whereas Unity runs every requested load.
            pendingAsync = new AsyncOperation { sceneName = name };
            return pendingAsync;
        }

        private static void SwitchScene(string name)
        {
            foreach (GameObject go in Objects)
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            ActiveScene = name;
            building = new List<GameObject>();
            try
            {
                scenes[name]();
            }
            finally
            {
                List<GameObject> built = building;
                building = null;
                // Awake dan OnEnable baru dipanggil setelah seluruh scene selesai dibangun.
                foreach (GameObject go in built)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is Behaviour b)
                        {
                            Activate(b);
                        }
                    }
                }
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            building?.Add(go);
        }

        // ---------- Lifecycle ----------

        internal static void Activate(Behaviour b)
        {
            if (building != null || b.destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            if (b.enabled && !b.live && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Call(b, "OnEnable", null);
            }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Call(b, "OnDisable", null);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsAlive(obj))
            {
                destroys.Add(new Pending { target = obj, due = Time.time + t });
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.SetParent(null);
                return;
            }
            if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
                return;
            }
            if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Deactivate(b);
                if (b.awoken)
                {
                    Call(b, "OnDestroy", null);
                }
            }
            c.destroyed = true;
        }

        // ---------- Messages ----------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        // Memanggil pesan Unity (Awake, Update, OnTriggerEnter, ...) lewat refleksi; error dicatat, tidak dilempar.
        internal static void Call(Behaviour b, string name, object arg)
        {
            if (!(b is MonoBehaviour))
            {
                return;
            }
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine)
                {
                    StartCoroutine((MonoBehaviour)b, routine, null);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"[Engine] {e.InnerException?.GetType().Name} di {b.GetType().Name}.{name}: {e.InnerException?.Message}\n{e.InnerException?.StackTrace}");
            }
        }

        // ---------- Coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string name)
        {
            Routine r = new Routine { owner = owner, body = body, name = name };
            routines.Add(r);
            Advance(r);
            // The returned Coroutine is an empty handle, so yielding it resumes the caller on the
            // next frame instead of waiting for that routine as Unity does.
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            routines.RemoveAll(r => r.owner == owner && r.name == name);
        }

        private static bool Ready(Routine r)
        {
            if (r.wait is WaitForSeconds)
            {
                return Time.time >= r.resumeAt;
            }
            if (r.wait is AsyncOperation op)
            {
                return op.isDone;
            }
            // Any other yielded value, including null, a nested IEnumerator or a Coroutine,
            // resumes one frame later; Unity would run a yielded IEnumerator to its end first.
            return Time.frameCount > r.frame;
        }

        private static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError($"[Engine] {e.GetType().Name} di coroutine {r.owner.GetType().Name}: {e.Message}\n{e.StackTrace}");
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.wait = r.body.Current;
            r.frame = Time.frameCount;
            if (r.wait is WaitForSeconds w)
            {
                r.resumeAt = Time.time + w.seconds;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new Pending { owner = owner, method = method, due = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(p => p.owner == owner && p.method == method);
        }
    }

    public static class Time
    {
        internal const float step = 1f / 60f;

        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Each frame advances by exactly 1/60 s times timeScale whatever the wall clock does,
        /// unlike Unity, whose deltaTime is the measured frame time.
        /// </summary>
        public static float deltaTime => step * timeScale;
        public static float unscaledDeltaTime => step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += step;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
