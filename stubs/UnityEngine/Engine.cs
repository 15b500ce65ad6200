// Stand-in for the Unity player loop: scenes, Awake/Start/FixedUpdate/Update, coroutines, Time,
// OnRenderImage and the focus message. Engine.Step() runs one frame; the host (the example, the
// tests) registers scenes, opens one and steps the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static bool building;
        internal static double time;
        internal static double sinceLoad;
        internal static string activeScene = "";

        /// <summary>Runs at the start of every frame, before any script (input devices).</summary>
        internal static event Action FrameStarted;
        /// <summary>Runs after Update and the coroutines of every frame (tweens).</summary>
        internal static event Action FrameUpdated;
        internal static event Action SceneEnded;

        /// <summary>Each OnRenderImage call of the last frame, with the texture it drew into.</summary>
        public static readonly List<(MonoBehaviour effect, RenderTexture destination)> Rendered = new List<(MonoBehaviour, RenderTexture)>();

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Ends the current scene at once and builds the named one.</summary>
        public static void Open(string name)
        {
            // Ending a scene here sends no OnDisable or OnDestroy to its behaviours, unlike Unity,
            // which sends both when a scene is unloaded.
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            routines.Clear();
            SceneEnded?.Invoke();

            activeScene = name;
            sinceLoad = 0;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToArray())
                Awake(go);
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Runs the loop for the given seconds of frames.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            Time.frameCount++;
            float dt = FrameTime * Time.timeScale;
            time += dt;
            sinceLoad += dt;
            Time.deltaTime = dt;
            FrameStarted?.Invoke();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.awoken && !b.started && b.enabled && Alive(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            // FixedUpdate runs exactly once per frame while timeScale is above zero, unlike Unity,
            // which runs it as many times as the accumulated fixed timestep allows, possibly zero
            // or several times in one frame.
            if (Time.timeScale > 0f)
            {
                Time.deltaTime = FrameTime;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.started && b.enabled && Alive(b))
                        Send(b, "FixedUpdate");
                }
                Resume(r => r.wait is WaitForFixedUpdate);
                Time.deltaTime = dt;
            }

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b.enabled && Alive(b))
                    Send(b, "Update");
            }
            // A yielded Coroutine or nested IEnumerator just resumes on the next frame here,
            // unlike Unity, which waits until the nested coroutine has finished.
            Resume(r => r.wait is WaitForSeconds ? time >= r.until - 1e-6 : !(r.wait is WaitForFixedUpdate));
            FrameUpdated?.Invoke();

            Rendered.Clear();
            foreach (MonoBehaviour b in Behaviours())
            {
                // OnRenderImage is called on any started behaviour that declares it, with a fresh
                // blank source texture, unlike Unity, which calls it only for scripts on a camera.
                if (b.started && b.enabled && Alive(b) && Find(b.GetType(), "OnRenderImage", 2) != null)
                {
                    RenderTexture destination = new RenderTexture(Screen.width, Screen.height);
                    Send(b, "OnRenderImage", new RenderTexture(Screen.width, Screen.height), destination);
                    Rendered.Add((b, destination));
                }
            }

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Open(name);
            }
        }

        /// <summary>The window gains or loses the focus.</summary>
        public static void SetFocus(bool focus)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.awoken && Alive(b))
                    Send(b, "OnApplicationFocus", focus);
            }
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void RegisterClone(GameObject root)
        {
            AddTree(root);
            if (!building && root.activeInHierarchy)
                Awake(root);
        }

        private static void AddTree(GameObject go)
        {
            objects.Add(go);
            foreach (Transform child in go.transform.children)
                AddTree(child.gameObject);
        }

        internal static void Added(Component component)
        {
            if (!building && component is MonoBehaviour && component.gameObject.activeInHierarchy)
                Awake(component.gameObject);
        }

        internal static void Activated(GameObject go)
        {
            if (!building && go.activeInHierarchy)
                Awake(go);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Routine r in routines.Where(r => !r.owner.gameObject.activeInHierarchy).ToList())
                Stop(r);
        }

        /// <summary>Awake for every behaviour of the object and its active children not yet awoken.</summary>
        private static void Awake(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken)
                {
                    b.awoken = true;
                    // Only Awake is sent; OnEnable never follows it in this stub, unlike Unity,
                    // which calls OnEnable right after Awake for enabled behaviours.
                    Send(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Awake(child.gameObject);
        }

        internal static IEnumerable<Component> ActiveComponents()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).ToList();
        }

        internal static IEnumerable<Collider> Colliders()
        {
            return ActiveComponents().OfType<Collider>().Where(c => c.enabled).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                    list.AddRange(go.components.OfType<MonoBehaviour>());
            }
            return list;
        }

        private static bool Alive(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy;
        }

        /// <summary>Calls the named message on every behaviour of the object, enabled or not.</summary>
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (Alive(b))
                    Send(b, message, args);
            }
        }

        private static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = Find(b.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // The exception escapes Step and ends the frame there, unlike Unity, which logs a
                // script's exception and goes on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static MethodInfo Find(Type type, string message, int argCount)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            }
            messages[(type, message)] = found;
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Advance(r))
                routines.Add(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(r => ReferenceEquals(r.owner, owner)).ToList())
                Stop(r);
        }

        private static void Stop(Routine r)
        {
            r.done = true;
            routines.Remove(r);
        }

        private static void Resume(Func<Routine, bool> ready)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.done || r.lastFrame == Time.frameCount || !ready(r))
                    continue;
                if (!Alive(r.owner))
                {
                    Stop(r);
                    continue;
                }
                if (!Advance(r))
                    Stop(r);
            }
        }

        /// <summary>Runs the body up to its next yield; false once it has ended.</summary>
        private static bool Advance(Routine r)
        {
            r.lastFrame = Time.frameCount;
            if (!r.body.MoveNext())
                return false;
            r.wait = r.body.Current;
            if (r.wait is WaitForSeconds w)
                r.until = time + w.seconds;
            return !r.done;
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public double until;
            public int lastFrame;
            public bool done;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// fixedDeltaTime is fixed at 0.02 and has no setter, unlike Unity, where it can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)Engine.time; } }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get { return (float)Engine.sinceLoad; } }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The current scene ends and the named one is built at the end of the frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored, so Additive also replaces the current scene, unlike Unity,
            // which loads an additive scene alongside the open ones.
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
