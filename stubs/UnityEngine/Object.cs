// Stand-in for the Unity engine: objects, components and the transform hierarchy, only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        internal virtual bool Alive => !destroyed;

        public static implicit operator bool(Object o) => o is not null && o.Alive;

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? target as GameObject).persistent = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Components().OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        bool active = true;
        internal bool persistent;
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && Alive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy)
                Engine.AwakeTree(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, keeping parent and position.
                t.SetParent(transform.parent);
                t.position = transform.position;
                components.Remove(transform);
                transform.SetParent(null);
                transform = t;
            }
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
                Engine.Awake(mb);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// This search also covers inactive children, and the object itself when it is inactive.
        /// Unity's GetComponentInChildren&lt;T&gt;() returns components only from active
        /// GameObjects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Alive => gameObject != null && gameObject.Alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            object[] args = value == null ? Array.Empty<object>() : new[] { value };
            return StartCoroutine((IEnumerator)Engine.Find(GetType(), methodName, args.Length).Invoke(this, args), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(routine, methodName);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);
        public void StopCoroutine(string methodName) => Stop(c => c.methodName == methodName);
        public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);

        void Stop(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which))
                c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        Vector3 _position;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Rotation belongs to each object alone: setting or turning a parent's rotation neither
        /// turns nor moves its children, unlike Unity, where children follow the parent's rotation.
        /// Only position changes are passed down.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        /// <summary>World position; children move with it.</summary>
        public Vector3 position
        {
            get => _position;
            set
            {
                Vector3 delta = value - _position;
                _position = value;
                foreach (Transform child in children)
                    child.position += delta;
            }
        }

        public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public void Rotate(Vector3 eulers)
        {
            rotation = rotation * Quaternion.Euler(eulers);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The instance is named after its type here, unlike Unity, where CreateInstance leaves the
        /// name empty.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class Coroutine
    {
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        bool begun;
        object wait;
        int frame;
        float until;

        internal Coroutine(IEnumerator routine, string methodName)
        {
            this.routine = routine;
            this.methodName = methodName;
        }

        bool Ready()
        {
            switch (wait)
            {
                case Coroutine other: return other.done;
                case WaitForSeconds _: return Time.time >= until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= until;
                // Any other yielded value, including null or a nested IEnumerator, resumes on a
                // later frame. Unity instead runs a yielded IEnumerator as a nested coroutine and
                // waits until it finishes.
                default: return Engine.frame > frame;
            }
        }

        internal void Step()
        {
            if (done || (begun && !Ready()))
                return;
            begun = true;
            frame = Engine.frame;
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            wait = routine.Current;
            if (wait is WaitForSeconds w)
                until = Time.time + w.seconds;
            else if (wait is WaitForSecondsRealtime r)
                until = Time.realtimeSinceStartup + r.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }
}
