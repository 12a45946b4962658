// Stand-in for the Unity engine's object model: objects, components, the life cycle, coroutines,
// the frame, and the small value types and statics that the scripts use. Plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The scene's state and the frame loop, shared by the stand-in and its host.</summary>
    internal static class Engine
    {
        internal const float Step = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool building, inFrame, endOfFrame, quit, reload;
        internal static int frame;
        internal static TextWriter Out = Console.Out, Log = Console.Error;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            Unload();
            building = inFrame = endOfFrame = quit = reload = false;
            frame = 0; Time.time = 0;
            Input.Clear();
        }

        internal static void LogException(Exception e)
        {
            Log.WriteLine((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
        }

        internal static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { LogException(e); }
        }

        /// <summary>Calls a life-cycle method such as Start or Update by name, if the type has one.</summary>
        internal static void Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            if (m != null) Safe(() => m.Invoke(b, null));
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var g in objects.ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour b && b && b.enabled && g.activeInHierarchy) yield return b;
        }

        /// <summary>Awake for every behaviour below root that is active and has not woken yet.</summary>
        internal static void Awake(GameObject root)
        {
            if (building || !root.activeInHierarchy) return;
            foreach (var c in root.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
            foreach (Transform child in root.transform) Awake(child.gameObject);
        }

        internal static void Frame(Action uiEvent = null)
        {
            frame++;
            Time.time = frame * Step;
            inFrame = true;
            foreach (var g in objects.ToArray())
                if (g.activeInHierarchy) g.GetComponent<AudioSource>()?.Advance(Step);
            foreach (var b in Live())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, after Start and before Update, whereas
            // Unity runs it zero or more times per frame depending on how much time has passed.
            foreach (var b in Live()) if (b.started) Send(b, "FixedUpdate");
            if (uiEvent != null) Safe(uiEvent);
            foreach (var b in Live()) if (b.started) Send(b, "Update");
            RunCoroutines();
            FlushDestroys();
            endOfFrame = true;
            RunCoroutines();
            FlushDestroys();
            endOfFrame = inFrame = false;
            Input.Clear();
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Stops the coroutines whose object is no longer active or no longer there.</summary>
        internal static void StopInactive()
        {
            foreach (var c in coroutines)
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static void FlushDestroys()
        {
            var list = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in list)
            {
                if (o is GameObject g) { if (g) { g.transform.Detach(); Kill(g); } }
                else if (o is Component c && c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            if (list.Length > 0) StopInactive();
        }

        /// <summary>Destroys every object of the scene at once, and what waited on them.</summary>
        internal static void Unload()
        {
            foreach (var g in objects.ToArray()) if (g) Kill(g);
            pendingDestroy.Clear();
            coroutines.Clear();
        }

        /// <summary>OnDestroy for each behaviour that woke, then the object and its children are gone.</summary>
        static void Kill(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            objects.Remove(g);
            foreach (var child in g.transform.children) Kill(child.gameObject);
        }

        /// <summary>Objects below root, depth first, self first; inactive ones are skipped unless asked for.</summary>
        internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy) yield break;
            yield return root;
            foreach (var child in root.transform.children)
                foreach (var g in Walk(child.gameObject, includeInactive)) yield return g;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>A component type by its plain name, from the scripts or the stand-in.</summary>
        internal static Type ComponentType(string name)
        {
            if (!types.TryGetValue(name, out var t))
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return t;
        }
    }

    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a && !b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (o) Engine.pendingDestroy.Add(o);
        }

        /// <summary>Builds a fresh copy of a prefab from Resources.Load, named "name(Clone)", at the scene's root.</summary>
        public static Object Instantiate(Object original)
        {
            // Only prefabs returned by Resources.Load can be copied in this stub, which throws for
            // anything else; Unity's Instantiate clones any object, component or game object.
            if (original is not Prefab p) throw new ArgumentException("only prefabs from Resources.Load can be instantiated");
            return p.Build();
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) =>
            Engine.objects.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.done) Engine.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.coroutines)
                if (c.routine == routine) c.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform, so casting any transform to RectTransform
            // succeeds here; in Unity a plain new GameObject gets a Transform and such a cast
            // throws.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.Awake(this);
            else Engine.StopInactive();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !Engine.building && activeInHierarchy) { b.awoken = true; Engine.Send(b, "Awake"); }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Walk(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        /// <summary>Setting it moves this object to the end of the new parent's children.</summary>
        public Transform parent
        {
            get => parentTransform;
            // Only the hierarchy changes: localPosition and localScale stay as they were, whereas
            // Unity's parent setter adjusts them to keep the object's world position.
            set => SetParent(value, value is null ? 0 : value.children.Count);
        }

        public int childCount => children.Count;

        internal void SetParent(Transform value, int index)
        {
            for (var t = value; t is not null; t = t.parentTransform)
                if (ReferenceEquals(t, this)) return;
            Detach();
            parentTransform = value;
            value?.children.Insert(Math.Min(index, value.children.Count), this);
            if (gameObject.activeInHierarchy) Engine.Awake(gameObject);
            else Engine.StopInactive();
        }

        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }

        /// <summary>Walks a copy of the children, so the loop may move or destroy them.</summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMax;
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int resumeFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (wait is WaitForEndOfFrame) return Engine.endOfFrame && Engine.frame >= resumeFrame;
            if (Engine.endOfFrame || Engine.frame < resumeFrame) return false;
            // Time moves only in whole 0.02 s frames here, so a wait ends at the first frame whose
            // time reaches the target. For example, WaitForSeconds(0.05) yielded at frame 10 (0.20
            // s) is not ready at frame 12 (0.24 s) and resumes at frame 13 (0.26 s), while Unity's
            // frame times vary.
            if (wait is WaitForSeconds) return Time.time >= resumeTime - 0.0001f;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Runs the routine to its next yield, into nested routines, and notes what it waits for.</summary>
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator nested) { stack.Push(nested); continue; }
                var endNotYetRun = Engine.inFrame && !Engine.endOfFrame && wait is WaitForEndOfFrame;
                resumeFrame = Engine.frame + (endNotYetRun ? 0 : 1);
                if (wait is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>Waits, yielding each frame, while keepWaiting holds.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        /// <summary>
        /// Both steps are fixed at 0.02 s, and Time.time is the frame count times 0.02, so frame 50
        /// is at 1.0 s however long it took to run; in Unity, deltaTime follows the real frame
        /// time.
        /// </summary>
        public static float deltaTime => Engine.Step;
        public static float fixedDeltaTime => Engine.Step;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Return, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5
    }

    /// <summary>Keys and the mouse button as the host presses them, each for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool mouse;
        internal static void Clear() { keys.Clear(); mouse = false; }
        public static bool anyKeyDown => keys.Count > 0 || mouse;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// The host presses a key for one frame only, so GetKey and GetKeyDown agree here, while in
        /// Unity GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Only button 0 is known here; the right and middle buttons always read false, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouse;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log.WriteLine(message);
        public static void LogError(object message) => Engine.Log.WriteLine("Error: " + message);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Clamp01(float f) => f < 0 ? 0 : f > 1 ? 1 : f;
        public static float PingPong(float t, float length)
        {
            // For negative t, C#'s remainder keeps the sign: PingPong(-1, 2) gives m = -1 and
            // returns 2 - |-3| = -1 here, while Unity returns 1.
            var m = t % (2 * length);
            return length - Math.Abs(m - length);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
        public static Color black => new Color(0, 0, 0);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
        public static Color white => new Color(1, 1, 1);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
        public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
    }

    public class Texture2D : Object { }
}
