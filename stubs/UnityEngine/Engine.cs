/*
 * Stand-in for the Unity player loop. Engine is the host side that the player (and the tests)
 * drive: scenes registered as builder methods, one frame per Step (Start, Update, coroutines,
 * end of frame, deferred destroys, quit), the keys and the screen the person feeds. Time,
 * Application, Input, Screen, Debug and SceneManager are the engine API the project calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static readonly object _logLock = new object();
        static int _loadingDepth;
        static int _activeScene = -1;
        static int _pendingScene = -1;
        static volatile bool _quitRequested;
        static double _lastFrameTime;
        static double _levelLoadTime;
        static bool _inEndOfFrame;

        /// <summary>Application.dataPath: the player's folder + "/Data".</summary>
        public static string DataPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "/Data";
        public static string ProductName = "Platform";
        /// <summary>
        /// The screen size is whatever the host sets here, 1920 by 1080 until changed, whereas
        /// Unity reports the size of the actual player window or display.
        /// </summary>
        public static int ScreenWidth = 1920;
        public static int ScreenHeight = 1080;
        /// <summary>Set once a quit went through: the player stops running frames.</summary>
        public static bool HasQuit { get; private set; }
        internal static bool CreatingAsset;
        internal static int FrameCount;
        internal static float DeltaTime = 1f / 60f;
        internal static float SmoothDeltaTime = 1f / 60f;
        internal static float RealTime => (float)_clock.Elapsed.TotalSeconds;
        internal static float LevelTime => (float)(_clock.Elapsed.TotalSeconds - _levelLoadTime);

        // ---- scenes -------------------------------------------------------------------------

        /// <summary>Registers the next build scene (index = registration order).</summary>
        public static void RegisterScene(string name, Action build) => _scenes.Add(new KeyValuePair<string, Action>(name, build));
        internal static int SceneCount => _scenes.Count;
        internal static int ActiveScene => _activeScene;
        internal static int SceneIndex(string name) => _scenes.FindIndex(s => s.Key == name);

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= _scenes.Count)
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
            _pendingScene = index;
        }

        /// <summary>Loads a scene at once: what is not kept on load is destroyed, the builder runs, then Awake/OnEnable.</summary>
        public static void LoadScene(int index)
        {
            _pendingScene = -1;
            foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null && !o._keepOnLoad))
                DestroyNow(go);
            _activeScene = index;
            _levelLoadTime = _clock.Elapsed.TotalSeconds;
            var before = new HashSet<GameObject>(SceneObjects());
            using (LoadingScope())
                _scenes[index].Value();
            foreach (GameObject go in SceneObjects().Where(o => !before.Contains(o) && o.transform.parent == null))
                Awaken(go);
        }

        /// <summary>Builds prefab assets: objects outside the scene that Instantiate clones.</summary>
        public static GameObject CreatePrefab(Func<GameObject> build)
        {
            CreatingAsset = true;
            try { return build(); }
            finally { CreatingAsset = false; }
        }

        internal static IDisposable LoadingScope()
        {
            _loadingDepth++;
            return new Scope();
        }

        sealed class Scope : IDisposable
        {
            public void Dispose() => _loadingDepth--;
        }

        /// <summary>Back to an empty engine (the tests' start): objects destroyed, scenes, quit handlers, keys and clock cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null))
                DestroyNow(go);
            _routines.Clear();
            _toDestroy.Clear();
            _scenes.Clear();
            _activeScene = _pendingScene = -1;
            _quitRequested = false;
            HasQuit = false;
            FrameCount = 0;
            Application.ClearQuitHandlers();
            Input.EndFrame();
        }

        // ---- objects and lifecycle ----------------------------------------------------------

        internal static void Register(GameObject go)
        {
            if (go._isAsset) return;
            lock (_objects) _objects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            lock (_objects) return _objects.Where(o => !o._destroyed).ToList();
        }

        internal static int RootIndex(Transform t) => SceneObjects().Where(o => o.transform.parent == null).ToList().IndexOf(t.gameObject);

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToList())
                    if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform._children.ToList())
                foreach (GameObject go in Hierarchy(child.gameObject))
                    yield return go;
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go._components.OfType<MonoBehaviour>().ToList();

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null || _loadingDepth > 0 || component.gameObject._isAsset || !component.gameObject.activeInHierarchy) return;
            Wake(behaviour);
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour._onEnableCalled && !behaviour._destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour._onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        /// <summary>Awake then OnEnable on every behaviour of the active part of a hierarchy.</summary>
        internal static void Awaken(GameObject root)
        {
            if (root._isAsset || _loadingDepth > 0) return;
            foreach (GameObject go in Hierarchy(root))
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in Behaviours(go))
                        Wake(b);
        }

        static void Sleep(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
                foreach (MonoBehaviour b in Behaviours(go))
                {
                    StopCoroutines(b);
                    if (b._onEnableCalled)
                    {
                        b._onEnableCalled = false;
                        Send(b, "OnDisable");
                    }
                }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go._isAsset || _loadingDepth > 0) return;
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive) Awaken(go);
            else if (wasActive && !isActive) Sleep(go);
        }

        internal static void ParentChanged(GameObject go, bool wasActive) => ActivationChanged(go, wasActive);

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || b.gameObject == null || b.gameObject._isAsset || _loadingDepth > 0 || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b._onEnableCalled)
            {
                b._onEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null)) _toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in Hierarchy(go).ToList())
                {
                    foreach (Component c in g._components.ToList())
                        DestroyComponent(c);
                    g._destroyed = true;
                }
                go.transform._parent?._children.Remove(go.transform);
                lock (_objects) _objects.RemoveAll(o => o._destroyed);
            }
            else if (obj is Component && !(obj is Transform))
            {
                DestroyComponent((Component)obj);
                ((Component)obj).gameObject._components.Remove((Component)obj);
            }
            else
                obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                StopCoroutines(b);
                if (b._onEnableCalled)
                {
                    b._onEnableCalled = false;
                    Send(b, "OnDisable");
                }
                if (b._awoken) Send(b, "OnDestroy");
            }
            c._destroyed = true;
        }

        /// <summary>Calls a message method (any visibility, declared on the type or a base type) and logs what it throws.</summary>
        static object Send(MonoBehaviour target, string message)
        {
            MethodInfo method = Message(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Message(Type type, string message)
        {
            string key = type.FullName + ":" + message;
            lock (_messages)
            {
                if (_messages.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _messages[key] = found;
                return found;
            }
        }

        // ---- the frame ----------------------------------------------------------------------

        /// <summary>Runs one frame; returns false once the application has quit.</summary>
        public static bool Step()
        {
            if (HasQuit) return false;
            double now = _clock.Elapsed.TotalSeconds;
            // The first frame counts as 1/60 s and later frames use the measured wall-clock gap,
            // floored at 0.0001 s but with no upper limit; Unity caps deltaTime at
            // Time.maximumDeltaTime, so a long stall here gives one very large step.
            DeltaTime = FrameCount == 0 ? 1f / 60f : (float)Math.Max(now - _lastFrameTime, 1e-4);
            SmoothDeltaTime += (DeltaTime - SmoothDeltaTime) * 0.2f;
            _lastFrameTime = now;
            if (_pendingScene >= 0) LoadScene(_pendingScene);

            List<MonoBehaviour> behaviours = SceneObjects().Where(o => o.activeInHierarchy).SelectMany(Behaviours).ToList();
            foreach (MonoBehaviour b in behaviours)
                if (!b._started && b._awoken && b.isActiveAndEnabled && !b._destroyed)
                {
                    b._started = true;
                    IEnumerator routine = Send(b, "Start") as IEnumerator;
                    if (routine != null) StartCoroutine(b, routine);
                }
            // Only Start and Update are sent each frame; unlike Unity, there is no LateUpdate,
            // FixedUpdate or OnGUI, so any such method on a behaviour never runs.
            foreach (MonoBehaviour b in behaviours)
                if (b._started && b.isActiveAndEnabled && !b._destroyed)
                    Send(b, "Update");
            RunRoutines(false);
            Camera.RenderAll();
            _inEndOfFrame = true;
            RunRoutines(true);
            _inEndOfFrame = false;
            foreach (Object obj in _toDestroy.ToList())
                DestroyNow(obj);
            _toDestroy.Clear();
            Input.EndFrame();
            FrameCount++;
            if (_quitRequested) HandleQuit();
            return !HasQuit;
        }

        internal static void RequestQuit() => _quitRequested = true;

        /// <summary>The person presses a key: down for the next frame, held for the seconds given.</summary>
        public static void PressKey(KeyCode key, float seconds = 0f) => Input.Press(key, seconds);

        public static Vector3 MousePosition
        {
            get { return Input._mousePosition; }
            set { Input._mousePosition = value; }
        }

        /// <summary>OnApplicationQuit to every behaviour first, then the wantsToQuit handlers; one false cancels the quit.</summary>
        static void HandleQuit()
        {
            _quitRequested = false;
            // OnApplicationQuit reaches every awoken behaviour before the wantsToQuit handlers are
            // asked, so it also runs when a handler then cancels the quit; Unity asks wantsToQuit
            // first and sends OnApplicationQuit only when the quit goes ahead.
            foreach (MonoBehaviour b in SceneObjects().Where(o => o.activeInHierarchy).SelectMany(Behaviours))
                if (b._awoken) Send(b, "OnApplicationQuit");
            if (!Application.AskWantsToQuit()) return;
            foreach (GameObject go in SceneObjects().Where(o => o.transform.parent == null))
                DestroyNow(go);
            HasQuit = true;
        }

        // ---- coroutines ---------------------------------------------------------------------

        sealed class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public Coroutine Handle;
            public object Wait;
            public int ResumeFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (body == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var routine = new Routine { Owner = owner, Body = body, Handle = new Coroutine() };
            _routines.Add(routine);
            Advance(routine);
            return routine.Handle;
        }

        internal static void StopCoroutine(Coroutine handle)
        {
            Routine r = _routines.FirstOrDefault(x => x.Handle == handle);
            if (r != null) Finish(r);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in _routines.Where(x => x.Owner == owner).ToList())
                Finish(r);
        }

        static void Finish(Routine r)
        {
            r.Handle.IsDone = true;
            _routines.Remove(r);
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                Finish(r);
                return;
            }
            object wait = r.Body.Current;
            IEnumerator nested = wait as IEnumerator;
            if (nested != null) wait = StartCoroutine(r.Owner, nested);
            r.Wait = wait;
            r.ResumeFrame = wait is WaitForEndOfFrame && !_inEndOfFrame ? FrameCount : FrameCount + 1;
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            if ((r.Wait is WaitForEndOfFrame) != endOfFrame || FrameCount < r.ResumeFrame) return false;
            if (r.Wait is Coroutine) return ((Coroutine)r.Wait).IsDone;
            if (r.Wait is CustomYieldInstruction) return !((CustomYieldInstruction)r.Wait).keepWaiting;
            return true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in _routines.ToList())
            {
                if (!_routines.Contains(r)) continue;
                if (r.Owner._destroyed || !r.Owner.gameObject.activeInHierarchy)
                {
                    Finish(r);
                    continue;
                }
                if (Ready(r, endOfFrame)) Advance(r);
            }
        }

        // ---- logging ------------------------------------------------------------------------

        internal static void Write(string line)
        {
            lock (_logLock)
            {
                System.Console.Out.WriteLine(line);
                System.Console.Out.Flush();
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal volatile bool IsDone;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < _until;
    }

    public static class Time
    {
        public static float deltaTime => Engine.DeltaTime;
        public static float smoothDeltaTime => Engine.SmoothDeltaTime;
        /// <summary>
        /// This reads the wall clock at each call, so it changes within a frame and ignores any
        /// time scale; Unity's Time.time is scaled game time that stays fixed for the whole frame.
        /// </summary>
        public static float time => Engine.RealTime;
        public static float realtimeSinceStartup => Engine.RealTime;
        /// <summary>
        /// This is wall-clock seconds since the last LoadScene, whereas Unity's timeSinceLevelLoad
        /// follows scaled game time.
        /// </summary>
        public static float timeSinceLevelLoad => Engine.LevelTime;
    }

    public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }

    public static class Application
    {
        public static event Func<bool> wantsToQuit;

        /// <summary>Asks for a quit; the main loop handles it at the end of the frame (safe from worker threads).</summary>
        public static void Quit() => Engine.RequestQuit();

        internal static void ClearQuitHandlers() => wantsToQuit = null;

        internal static bool AskWantsToQuit()
        {
            Func<bool> handlers = wantsToQuit;
            if (handlers == null) return true;
            foreach (Func<bool> handler in handlers.GetInvocationList())
                if (!handler()) return false;
            return true;
        }

        public static string dataPath => Engine.DataPath;
        public static string streamingAssetsPath => Engine.DataPath + "/StreamingAssets";
        public static bool isPlaying => true;
        public static string productName => Engine.ProductName;

        /// <summary>The operating system's language, from LANG as a Unix desktop gives it.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                // Any LANG value not starting with "fr", including a missing one, gives English,
                // so only English or French ever comes back; Unity can report many other languages
                // and Unknown.
                return lang.StartsWith("fr", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.French : SystemLanguage.English;
            }
        }
    }

    public static class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write(Convert.ToString(message));
        public static void LogWarning(object message) => Engine.Write("Warning: " + message);
        public static void LogError(object message) => Engine.Write("Error: " + message);
        public static void LogException(Exception exception) => Engine.Write("Exception: " + exception);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestScene(Engine.SceneIndex(sceneName));
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>One of the player loop's phases; the project imports the namespace only.</summary>
    public struct PostLateUpdate { }
}
