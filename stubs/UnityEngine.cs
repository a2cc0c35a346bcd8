// Stand-in for the Unity engine (UnityEngine, .AI, .UI, .Events, .SceneManagement), not Unity's code:
// the members that src/ calls and those that example/ needs to play Unity's part, run as Unity would
// run them: objects, components, the frame, scene loading, time, PlayerPrefs in a small text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("example")]
[assembly: InternalsVisibleTo("tests")]

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public class Object
    {
        public string name;
        internal bool destroyed, kept;
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // Destroys a GameObject, its children and their components at once.
        public static void Destroy(Object o)
        {
            // Destruction happens at once here, while Unity delays it until after the current
            // Update loop; only a GameObject can be passed, since o is cast to one, where Unity
            // also destroys single components.
            var all = ((GameObject)o).transform.Tree().Select(t => t.gameObject).ToList();
            Engine.Change(() => all.ForEach(g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }));
            GameObject.all.RemoveAll(g => g.destroyed);
            Behaviour.all.RemoveAll(b => b.destroyed);
        }

        public static void DontDestroyOnLoad(Object o) => o.kept = true;
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); all.Add(this); }

        public void SetActive(bool value) => Engine.Change(() => activeSelf = value);

        // Like Unity's serializer, gives each serialized UnityEvent field that is still null an instance.
        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake on a new component at once; this stub never calls Awake, only
            // OnEnable through Engine.Change.
            var c = new T { gameObject = this };
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            Engine.Change(() => { components.Add(c); if (c is Behaviour b) Behaviour.all.Add(b); });
            return c;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public T GetComponentInChildren<T>() where T : Component =>
            transform.Tree().Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<T>()).FirstOrDefault(c => c != null);

        // A name, or a path such as "Canvas/panel" matched from the object up through its parents.
        public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeInHierarchy && g.Named(name.Split('/')));
        bool Named(string[] path) =>
            name == path[^1] && (path.Length == 1 || transform.parent != null && transform.parent.gameObject.Named(path[..^1]));

        public static GameObject FindGameObjectWithTag(string tag) => all.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position, forward = new Vector3(0, 0, 1);
        public Transform parent;
        List<Transform> children = new List<Transform>();

        public void SetParent(Transform p) { parent?.children.Remove(this); parent = p; p?.children.Add(this); }
        public Transform GetChild(int index) => children[index];
        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);

        public void LookAt(Vector3 point)
        {
            var d = point - position;
            var length = Vector3.Distance(point, position);
            // Unity's LookAt sets the rotation; this stub keeps no rotation and only sets forward
            // to the unit vector toward the point.
            if (length > 0) forward = d * (1 / length);
        }
    }

    public class Behaviour : Component
    {
        internal static List<Behaviour> all = new List<Behaviour>();
        bool on = true;
        internal bool started;
        public bool enabled { get => on; set => Engine.Change(() => on = value); }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;

        // Unity finds Start, Update, OnEnable, OnDisable and Invoke's target by name, private or not.
        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
        public void Invoke(string methodName, float time) => Engine.waits.Add((this, Time.now + time, null, methodName));
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The engine's frame and player loop, which only example/ drives.
    static class Engine
    {
        internal static List<(MonoBehaviour owner, double at, IEnumerator routine, string method)> waits = new();

        // Calls OnEnable or OnDisable on each behaviour whose active-and-enabled state the change flips.
        internal static void Change(Action change)
        {
            var before = Behaviour.all.Where(b => b.isActiveAndEnabled).ToHashSet();
            change();
            foreach (var b in Behaviour.all.ToList())
                if (b.isActiveAndEnabled != before.Contains(b)) b.Call(b.isActiveAndEnabled ? "OnEnable" : "OnDisable");
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) waits.Add((owner, Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine, null));
        }

        // One frame of 1/30 s: Start, Update, then due Invokes and coroutines in scaled time, then a scene
        // load, which it tells of.
        internal static bool Frame()
        {
            Time.now += Time.deltaTime;
            foreach (var b in Behaviour.all.ToList().Where(b => b.isActiveAndEnabled && !b.started)) { b.started = true; b.Call("Start"); }
            foreach (var b in Behaviour.all.ToList().Where(b => b.isActiveAndEnabled && b.started)) b.Call("Update");
            foreach (var w in waits.ToList().Where(w => w.at <= Time.now + 1e-6))
            {
                waits.Remove(w);
                if (!w.owner) continue;
                if (w.routine == null) w.owner.Call(w.method); else Resume(w.owner, w.routine);
            }
            if (SceneManagement.SceneManager.next is int index)
            {
                SceneManagement.SceneManager.next = null;
                GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToList().ForEach(Object.Destroy);
                SceneManagement.SceneManager.index = index;
                SceneManagement.SceneManager.build(index);
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        internal static double now;
        public static float timeScale = 1;
        /// <summary>
        /// Unity measures deltaTime from real frame time; here each frame is a fixed 1/30 s times
        /// timeScale, so 0 while paused.
        /// </summary>
        public static float deltaTime => timeScale / 30f;
    }

    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values = File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key, defaultValue);
        /// <summary>
        /// Unity keeps PlayerPrefs in memory and writes them to disk on quit or on Save; this stub
        /// rewrites the file on every SetInt and DeleteAll.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
        static void Save() => File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
    }

    public static class AudioListener { public static float volume = 1; }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static KeyCode? down;
        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static event Action quitting;
        public static NetworkReachability internetReachability { get; internal set; } =
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        /// <summary>
        /// Only raises quitting; the process goes on, unlike a Unity player, which exits.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
        /// <summary>
        /// Logs the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Debug { public static void Log(object message) => Console.Error.WriteLine(message); }

    public class Camera : Behaviour
    {
        public static Camera main => Behaviour.all.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }
}

namespace UnityEngine.AI
{
    // No navigation mesh: the agent walks its object in a straight line toward its destination.
    public class NavMeshAgent : Behaviour
    {
        Vector3? target;
        public float speed = 3.5f, stoppingDistance;
        public bool autoBraking = true, pathPending;
        public Vector3 destination { get => target ?? transform.position; set => target = value; }
        public float remainingDistance => Vector3.Distance(transform.position, destination);
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        void Update()
        {
            var left = remainingDistance;
            if (left > stoppingDistance)
                transform.position += (destination - transform.position) * (Math.Min(speed * Time.deltaTime, left) / left);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent<T0> : UnityEventBase
    {
        event Action<T0> calls;
        public void AddListener(Action<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.SceneManagement
{
    // A load takes effect at the end of the frame; example/ builds the scene of that build index.
    public static class SceneManager
    {
        internal static int? next;
        internal static int index;
        internal static Action<int> build = i => { };
        public static void LoadScene(int sceneBuildIndex) => next = sceneBuildIndex;
    }
}
