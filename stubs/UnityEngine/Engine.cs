// A stand-in for the Unity engine, not the engine: the scene, its fixed-step loop, plain physics, time, input, files and log.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    // The host's side of the stand-in: it builds a scene with new GameObject(...), keeps prefabs out of it and steps it.
    public static class Engine
    {
        internal const float dt = 0.02f;
        internal static readonly List<GameObject> scene = new(), doomed = new();
        static readonly List<Coroutine> routines = new();
        static HashSet<(Collider, Collider)> touching = new();
        static int steps;

        public static void Reset()
        {
            scene.Clear();
            doomed.Clear();
            routines.Clear();
            touching.Clear();
            steps = 0;
            Time.time = 0;
            Input.held.Clear();
            Input.touchCount = 0;
        }

        // A prefab is kept out of the scene: it never runs and is only cloned.
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (var o in Tree(root)) scene.Remove(o);
            return root;
        }

        public static void Step()
        {
            Time.time = ++steps * dt;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Each("FixedUpdate");
            Physics();
            Each("Update");
            foreach (var c in routines.ToArray())
            {
                if (c.owner.destroyed) routines.Remove(c);
                else if (Time.time >= c.due - 1e-4f) Resume(c);
            }
            foreach (var o in doomed.SelectMany(Tree).ToList())
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                scene.Remove(o);
            }
            foreach (var o in doomed) o.transform.parent?.children.Remove(o.transform);
            doomed.Clear();
        }

        static IEnumerable<GameObject> Tree(GameObject o) => o.transform.children.SelectMany(t => Tree(t.go)).Prepend(o);
        static GameObject Root(GameObject o) => o.transform.parent is null ? o : Root(o.transform.parent.go);
        static List<MonoBehaviour> Behaviours() => scene.Where(o => o.Active).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Each(string method)
        {
            foreach (var b in Behaviours().Where(b => b.started)) Send(b, method);
        }

        // Calls a script's method by name, as Unity does; an exception goes to the log and the game goes on.
        internal static void Send(MonoBehaviour b, string method, params object[] args)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static void SendAll(GameObject o, string method, object arg)
        {
            foreach (var b in o.components.OfType<MonoBehaviour>().ToList()) Send(b, method, arg);
        }

        internal static Coroutine Resume(Coroutine c)
        {
            routines.Remove(c);
            if (c.routine.MoveNext())
            {
                c.due = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : dt);
                routines.Add(c);
            }
            return c;
        }

        static void Physics()
        {
            var active = scene.Where(o => o.Active).ToList();
            foreach (var body in active.Select(o => o.GetComponent<Rigidbody>()).Where(r => r is not null))
            {
                Transform t = body.go.transform;
                body.last = t.position;
                if (body.useGravity) body.velocity.y -= 9.81f * dt;
                t.position += body.velocity * dt;
                // Spin never slows here, while a Unity Rigidbody's default angular drag of 0.05
                // slows it.
                float spin = body.angularVelocity.magnitude;
                if (spin > 0) t.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, body.angularVelocity) * t.rotation;
            }
            var colliders = active.SelectMany(o => o.components.OfType<Collider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (Root(a.go) == Root(b.go) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    Rigidbody ra = a.go.GetComponent<Rigidbody>(), rb = b.go.GetComponent<Rigidbody>();
                    // Two bodies that overlap pass through each other with only the collision
                    // messages, and a body meeting a fixed collider is simply put back. Unity's
                    // physics would push them apart instead.
                    if (!trigger && (ra is null) != (rb is null))
                    {
                        // A body runs into a collider without one: it stops where it was before the step.
                        Rigidbody body = ra ?? rb;
                        body.go.transform.position = body.last;
                        body.velocity = default;
                    }
                    if (touching.Contains((a, b))) continue;
                    if (trigger)
                    {
                        SendAll(a.go, "OnTriggerEnter", b);
                        SendAll(b.go, "OnTriggerEnter", a);
                    }
                    else
                    {
                        SendAll(a.go, "OnCollisionEnter", new Collision(b.go));
                        SendAll(b.go, "OnCollisionEnter", new Collision(a.go));
                    }
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                SendAll(a.go, "OnTriggerExit", b);
                SendAll(b.go, "OnTriggerExit", a);
            }
            touching = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            // Boxes are compared along the world axes, ignoring rotation; Unity's box colliders
            // turn with their object.
            Vector3 d = a.go.transform.position - b.go.transform.position, s = (a.size + b.size) / 2;
            return MathF.Abs(d.x) < s.x && MathF.Abs(d.y) < s.y && MathF.Abs(d.z) < s.z;
        }

        // A clone with its children and components: public fields are copied, references to parts of the original point at the clone's.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, map);
            clone.name += "(Clone)";
            // Only public fields are copied; Unity's Instantiate also copies private fields marked
            // SerializeField.
            foreach (var (from, to) in map.Where(p => p.Value is Component))
                foreach (var f in to.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(to, Map(f.GetValue(from), map));
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in original.transform.children)
            {
                Transform t = Copy(child.go, map).transform;
                t.parent = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is not Object[] array) return value;
            var copy = (Object[])Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) copy[i] = (Object)Map(array[i], map);
            return copy;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float due;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always 0.02 here, in Update too, whereas in Unity the deltaTime read in Update is the
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => Engine.dt;
    }

    public static class Input
    {
        public static readonly HashSet<string> held = new(); // the buttons the player holds, set by the host
        public static int touchCount;
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
    }

    public static class Application
    {
        static string path;

        // A folder of the game's own under the user's local application data; the host and tests may point it elsewhere.
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(path ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RocketGame")).FullName;
            set => path = value;
        }
    }

    // The engine's log, on standard error as a Unity player writes its log.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }
}
