// Stand-in for the game engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement). It is
// not the engine: it holds only what the plug-in calls, plus the player loop and key presses that
// the host's part needs to run frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({x:0.###}, {y:0.###}, {z:0.###})");
    }

    public struct Quaternion
    {
        /// <summary>
        /// Identity here is the default struct with no components, unlike Unity, where it is the
        /// rotation (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => default;
    }

    public record struct Color(float r, float g, float b, float a);

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Time
    {
        internal static float levelLoadTime;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>For the host: the key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
    }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        public static GameObject Instantiate(GameObject original) => original.Clone(original.name + "(Clone)", null);

        /// <summary>
        /// With no delay, this stub removes the object at once, unlike Unity, which postpones the
        /// actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Schedule(null, obj.Remove, t, 0);

        internal virtual void Remove() => destroyed = true;

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal readonly List<Component> components = new();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        private GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            all.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name, (Transform)null)
        {
            transform = (Transform)AddComponent(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            foreach (Type type in components.Where(type => !typeof(Transform).IsAssignableFrom(type))) AddComponent(type);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            // This stub runs Awake even on an inactive object, unlike Unity, which waits until the
            // object becomes active.
            PlayerLoop.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>Copies this object with its components and children, as Instantiate does.</summary>
        internal GameObject Clone(string cloneName, Transform parent)
        {
            GameObject copy = new(cloneName, (Transform)null) { activeSelf = activeSelf };
            foreach (Component component in components)
            {
                // Components are copied field by field, so a reference to the original's own
                // objects still points at the original. Unity's Instantiate redirects such
                // references to the copy.
                Component copied = (Component)component.Copy();
                copied.gameObject = copy;
                copied.started = false;
                copy.components.Add(copied);
                if (copied is Transform copiedTransform)
                {
                    copy.transform = copiedTransform;
                    copiedTransform.children = new List<Transform>();
                    copiedTransform.Detach();
                }
            }
            copy.transform.parent = parent;
            foreach (Transform child in transform.children) child.gameObject.Clone(child.gameObject.name, copy.transform);
            foreach (Component component in copy.components.ToList()) PlayerLoop.Call(component, "Awake");
            return copy;
        }

        internal override void Remove()
        {
            destroyed = true;
            all.Remove(this);
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in transform.children.ToList()) child.gameObject.Remove();
            transform.parent = null;
        }
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                if (t.gameObject.TryGetComponent(out T found)) return found;
            }
            return default;
        }

        internal override void Remove()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => PlayerLoop.Schedule(this, () => PlayerLoop.Call(this, methodName), time, repeatRate);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 forward = Vector3.forward;
        public Vector3 localScale = new(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                // The local position is kept, so the world position moves with the new parent. In
                // Unity, setting parent keeps the world position.
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        internal void Detach() => parentTransform = null;
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 anchoredPosition;
    }

    public class Renderer : Component { }

    public class Collider : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Every enabled collider whose position lies within radius of the swept segment is a hit,
        /// its distance measured along the ray.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // This stub ignores layerMask and queryTriggerInteraction, and a collider at the
            // origin counts as a hit at distance 0. Unity filters by both and does not report
            // colliders that the sphere already overlaps at the start.
            Vector3 dir = direction * (1 / direction.magnitude);
            int count = 0;
            foreach (Collider collider in PlayerLoop.Live<Collider>().Where(collider => collider.enabled))
            {
                Vector3 point = collider.transform.position;
                float along = Math.Clamp(Vector3.Dot(point - origin, dir), 0, maxDistance);
                if (count < results.Length && Vector3.Distance(point, origin + dir * along) <= radius)
                {
                    results[count++] = new RaycastHit { collider = collider, distance = along };
                }
            }
            return count;
        }
    }

    /// <summary>
    /// The engine's frame loop, run by the host: one call is one frame. Lifecycle methods are found
    /// by name, public or not, in base classes too.
    /// </summary>
    public static class PlayerLoop
    {
        private sealed class Pending
        {
            public Object owner;
            public Action act;
            public float due;
            public float repeat;
        }

        private static readonly List<Pending> pending = new();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> fresh;
            while ((fresh = Live<MonoBehaviour>().Where(b => !b.started && b.enabled).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in fresh)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            List<MonoBehaviour> running = Live<MonoBehaviour>().Where(b => b.started).ToList();
            foreach (string step in new[] { "FixedUpdate", "Update" })
            {
                // This stub runs FixedUpdate exactly once per frame, unlike Unity, which runs it
                // zero or more times on its own fixed timestep.
                foreach (MonoBehaviour behaviour in running.Where(b => b.isActiveAndEnabled)) Call(behaviour, step);
            }

            foreach (Pending due in pending.Where(p => p.due <= Time.time).ToList())
            {
                bool alive = due.owner is null || due.owner;
                if (alive && due.repeat > 0) due.due += due.repeat;
                else pending.Remove(due);
                if (alive) due.act();
            }

            Input.down.Clear();
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (float t = 0; t < seconds - deltaTime / 2; t += deltaTime) RunFrame(deltaTime);
        }

        internal static IEnumerable<T> Live<T>() => GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToList();

        internal static void Schedule(Object owner, Action act, float delay, float repeat)
        {
            if (owner is null && delay <= 0) act();
            else pending.Add(new Pending { owner = owner, act = act, due = Time.time + delay, repeat = repeat });
        }

        internal static void Call(object target, string method)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t is not null && info is null; t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(type, method)] = info;
            }
            info?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public readonly record struct Scene(string name);

    public static class SceneManager
    {
        private static Scene active = new("");

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            // Only the scene name and the level time change in this stub, and objects of the old
            // scene stay. Unity unloads those objects and finishes the load on the next frame.
            active = new Scene(sceneName);
            Time.levelLoadTime = Time.time;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = new(1, 1, 1, 1);
    }
}
