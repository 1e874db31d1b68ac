// Stand-in for the Unity engine: the player loop on simulated time, messages by name, box triggers,
// the tap input and scene loading by index. The host (or a test) steps it frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        internal static int frame;
        static bool tapped;

        /// <summary>
        /// Each frame lasts exactly 1/targetFrameRate seconds, or 1/60 while the rate is zero or
        /// below, e.g. 1/30 at a rate of 30; in Unity a frame lasts as long as the device takes,
        /// and targetFrameRate is only a goal.
        /// </summary>
        static float FrameLength => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);

        /// <summary>Destroys every object and restarts the clock, as a new run of the player does.</summary>
        public static void Reset()
        {
            Unload(true);
            nextFrame.Clear();
            touching.Clear();
            SceneManagement.SceneManager.Reset();
            frame = 0;
            tapped = false;
            Time.Reset();
            Application.targetFrameRate = -1;
            AudioListener.volume = 1;
        }

        /// <summary>Runs the action at the start of the next frame (for the SDK stand-ins' answers).</summary>
        public static void NextFrame(Action action) => nextFrame.Add(action);

        /// <summary>A tap on the screen: Input.GetMouseButtonDown(0) is true during the next frame.</summary>
        public static void Tap() => tapped = true;

        /// <summary>Runs frames for the given seconds of real (unscaled) time.</summary>
        public static void Run(float seconds)
        {
            for (float end = Time.realtimeSinceStartup + seconds - FrameLength / 2; Time.realtimeSinceStartup < end;)
                Frame();
        }

        public static void Frame()
        {
            frame++;
            Time.Advance(FrameLength);
            Input.mouseDown = tapped;
            tapped = false;
            List<Action> actions = nextFrame.ToList();
            nextFrame.Clear();
            actions.ForEach(a => a());

            List<MonoBehaviour> live = Components().OfType<MonoBehaviour>().Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && Runs(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            CheckTriggers();
            Each(live, "Update");
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy))
            {
                b.coroutines.ToList().ForEach(c => c.Step());
                b.coroutines.RemoveAll(c => c.done);
            }
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (Runs(call.target))
                    Send(call.target, call.method);
            }
            Each(live, "LateUpdate");
            SceneManagement.SceneManager.LoadPending();
        }

        static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        static void Each(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours.Where(b => b.started))
                if (Runs(b))
                    Send(b, message);
        }

        internal static List<Component> Components() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToList()).ToList();

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
                Awake(b);
            for (int i = 0; i < go.transform.childCount; i++)
                if (go.transform.GetChild(i).gameObject.activeSelf)
                    AwakeTree(go.transform.GetChild(i).gameObject);
        }

        internal static void Unload(bool all = false)
        {
            foreach (GameObject o in objects.Where(o => all || !o.persistent))
                o.destroyed = true;
            objects.RemoveAll(o => o.destroyed);
            invokes.RemoveAll(i => !i.target);
        }

        /// <summary>Finds a message's method by name, private ones and those of base classes too.</summary>
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (!methods.TryGetValue((type, name, argc), out MethodInfo found))
            {
                for (Type t = type; found == null && t != null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
                methods[(type, name, argc)] = found;
            }
            return found;
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Find(b.GetType(), message, args.Length)?.Invoke(b, args);
        }

        static void CheckTriggers()
        {
            List<BoxCollider> boxes = Components().OfType<BoxCollider>().Where(b => b.enabled).ToList();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    // A pair enters when either box is a trigger and the two overlap, with only
                    // box colliders seen and no Rigidbody needed, where Unity needs a Rigidbody on
                    // one of the two; OnTriggerStay and OnTriggerExit are never sent here, unlike
                    // in Unity.
                    if (!(a.isTrigger || b.isTrigger) || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                        continue;
                    foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(m, "OnTriggerEnter", b);
                    foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(m, "OnTriggerEnter", a);
                }
            touching = now;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = timeSinceLevelLoad = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0;
        }
    }

    public static class Input
    {
        internal static bool mouseDown;

        /// <summary>
        /// Only button 0 exists here, so any other number gives false, where Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(int index, LoadSceneMode mode)> pending = new List<(int, LoadSceneMode)>();

        /// <summary>The host's set-up for a scene index: what the scene file would hold.</summary>
        public static void Register(int index, Action setUp) => scenes[index] = setUp;

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            pending.Add((sceneBuildIndex, mode));
        }

        internal static void LoadPending()
        {
            List<(int index, LoadSceneMode mode)> loads = pending.ToList();
            pending.Clear();
            foreach (var load in loads)
            {
                if (load.mode == LoadSceneMode.Single)
                {
                    Engine.Unload();
                    Time.timeSinceLevelLoad = 0;
                }
                scenes[load.index]();
            }
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
        }
    }
}
