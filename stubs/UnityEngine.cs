// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), the host that loads the game's
// scripts and can't run here: only the members that the scripts call, written from those callers,
// and Host, which runs the frames, keys and scene unloads that Unity would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal virtual bool Alive => true;

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || !a.Alive ? b is null || !b.Alive : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // Destroys at once: detaches the object, then calls OnDestroy on it and its children.
        public static void Destroy(GameObject obj)
        {
            obj.transform.Detach();
            obj.Kill();
        }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = original.Copy();
            copy.name += "(Clone)";
            Host.roots.Add(copy.transform);
            copy.Wake();
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        private bool active = true;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal override bool Alive => !destroyed;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(transform);
        }

        /// <summary>
        /// Only Awake is called on activation here; Unity also calls OnEnable, and OnDisable on
        /// deactivation, which never run in this stub.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A name is matched whole against object names here, while Unity's GameObject.Find also
        /// reads a name with '/' as a hierarchy path.
        /// </summary>
        public static GameObject Find(string name) => Host.roots.ToArray().SelectMany(Host.Tree).FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        // Awake on each behaviour that has not had it, once the object is active in the hierarchy.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Wake();
        }

        internal void Kill()
        {
            destroyed = true;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => b.awoken)) behaviour.Call("OnDestroy");
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Kill();
        }

        internal GameObject Copy()
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.components = components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.parent = null;
            copy.transform.children = new List<Transform>();
            foreach (Transform child in transform.children)
            {
                Transform childCopy = child.gameObject.Copy().transform;
                childCopy.parent = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Alive => gameObject.Alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>
        /// Only WaitForSeconds delays a step here; any other yielded value resumes in the next
        /// frame, where Unity would, for example, wait for a yielded Coroutine to finish.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Host.Step(this, routine);

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public int childCount => children.Count;
        /// <summary>
        /// Only offsets are added here; Unity's world position also applies each parent's rotation
        /// and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only a direct child's name matches here; Unity's Transform.Find also takes a path with
        /// '/'.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, while Unity with true changes
        /// it so the world position stays.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Detach();
            parent = newParent;
            (newParent == null ? Host.roots : newParent.children).Add(this);
            gameObject.Wake();
        }

        internal void Detach()
        {
            (parent == null ? Host.roots : parent.children).Remove(this);
            parent = null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D;
        public Vector2 sizeDelta;
    }

    /// <summary>The host's side: runs frames, presses keys, unloads the scene and quits.</summary>
    public static class Host
    {
        internal static List<Transform> roots = new List<Transform>();
        private static List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();

        // One frame: Start on behaviours that have not started, Update on every active one, then
        // the coroutines whose wait is over.
        public static void Frame(float deltaTime)
        {
            Input.down = Input.pressed;
            Input.pressed = new HashSet<KeyCode>();
            Time.deltaTime = deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            List<MonoBehaviour> live = roots.ToArray().SelectMany(Tree).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => b.gameObject.activeInHierarchy)) behaviour.Call("Update");
            var due = coroutines.Where(c => c.at <= Time.realtimeSinceStartup).ToList();
            coroutines.RemoveAll(due.Contains);
            foreach (var c in due) Step(c.owner, c.routine);
        }

        public static void Press(KeyCode key) => Input.pressed.Add(key);

        public static void Unload()
        {
            foreach (Transform root in roots.ToArray()) Object.Destroy(root.gameObject);
            coroutines.Clear();
        }

        public static void Quit() => PlayerPrefs.Save();

        internal static IEnumerable<GameObject> Tree(Transform t) => t.children.ToArray().SelectMany(Tree).Prepend(t.gameObject);

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.Alive && routine.MoveNext())
            {
                coroutines.Add((owner, routine, Time.realtimeSinceStartup + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode { B, C, K }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public record struct Rect(float x, float y, float width, float height);

    public class Sprite : Object
    {
        public Rect rect;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Animation : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag; no clip plays, unlike Unity.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Kept in memory, read at first use from a plain file (PLAYERPREFS_FILE, by default
    // PlayerPrefs.txt in the working folder) and written back when the host quits.
    public static class PlayerPrefs
    {
        private static readonly string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
        private static Dictionary<string, string> values;
        private static Dictionary<string, string> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        internal static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value));
    }

    // A TextAsset reads Resources/<path>.json beside the program; no art ships, so a GameObject or
    // Sprite is a blank placeholder named after its path.
    public static class Resources
    {
        /// <summary>
        /// Unity gives null for a missing asset; here a missing JSON file throws, and a Sprite or
        /// GameObject path always gives a new blank object.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json")) }
                : typeof(T) == typeof(Sprite) ? new Sprite { rect = new Rect(0, 0, 100, 100) }
                : new GameObject();
            asset.name = path;
            return (T)asset;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }
}
