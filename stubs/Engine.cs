// Stand-in for the Unity player's run time: the frame loop, script messages, coroutines, destroying,
// Instantiate with what Unity's serializer gives, and the building of scenes that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static List<Object> toDestroy = new List<Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static int building;
        public static bool quit;
        public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.prefab).ToList();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Forgets every object and all state, for a fresh start of the game in the same process.
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) DestroyNow(o);
            objects.Clear(); toDestroy.Clear(); coroutines.Clear();
            building = 0; quit = false;
            Time.Reset(); Input.Reset(); Physics2D.Reset(); Random.InitState(0);
            SceneManagement.SceneManager.Reset();
        }

        // Objects made inside build get Awake only when build ends (a scene is built and wired first).
        public static void Build(Action build)
        {
            building++;
            try { build(); } finally { building--; }
            if (building == 0) foreach (GameObject o in objects.ToList()) if (o.transform.parent is null) Wake(o);
        }

        // Marks an object and its children as a prefab asset: no messages, kept through scene loads.
        public static GameObject Prefab(GameObject o)
        {
            o.prefab = true;
            foreach (Transform t in o.transform.children) Prefab(t.gameObject);
            return o;
        }

        internal static void Added(Component c) { if (building == 0 && c.gameObject.activeInHierarchy) Awake(c); }

        internal static void Wake(GameObject o)
        {
            if (building > 0 || !o.activeInHierarchy || o.prefab) return;
            foreach (Component c in o.components.ToList()) Awake(c);
            foreach (Transform t in o.transform.children.ToList()) Wake(t.gameObject);
        }

        static void Awake(Component c)
        {
            if (c.awoken || c.gameObject.prefab) return;
            c.awoken = true;
            Send(c, "Awake");
        }

        // What Unity's serializer gives: no null list, string or serializable-class field.
        internal static void Fill(object target, int depth)
        {
            // Only public fields are filled, and array fields stay null. Unity's serializer also
            // fills private fields marked SerializeField and gives empty arrays. It also goes down
            // to a depth of ten, not the six this stub stops at.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(target) != null || depth > 6) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (Serializable(t)) { object v = Activator.CreateInstance(t); Fill(v, depth + 1); f.SetValue(target, v); }
            }
        }

        static bool Serializable(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            building++;
            GameObject copy;
            try
            {
                copy = Clone(source, map, pairs);
                copy.name = source.name + "(Clone)";
                foreach (var (from, to) in pairs)
                {
                    foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        if (!f.IsInitOnly) f.SetValue(to, Copy(f.GetValue(from), map));
                    if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
                }
                if (parent is not null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { building--; }
            Wake(copy);
            return original is GameObject ? copy as T : (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => c is not Transform && !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            return copy;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value is null) return null;
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = value.GetType();
            if (value is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object item in list) n.Add(Copy(item, map));
                return n;
            }
            // A value of a type outside these cases, such as a Dictionary, is handed back as it
            // is, so the original and the clone share one instance. Unity does not copy such
            // fields, and the clone keeps what its field initializer gives.
            if (!Serializable(t)) return value;
            object copy = Activator.CreateInstance(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(copy, Copy(f.GetValue(value), map));
            return copy;
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed || o.dying) return;
            o.dying = true;
            toDestroy.Add(o);
        }

        /// <summary>
        /// Neither OnDisable nor OnDestroy is sent to the destroyed components, unlike Unity, which
        /// calls OnDestroy on every component that had been awakened.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            o.destroyed = true;
            if (o is GameObject g)
            {
                foreach (Transform t in g.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (Component c in g.components) c.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
        }

        // Destroys every object of the scene: all but prefabs and those kept by DontDestroyOnLoad.
        internal static void Unload()
        {
            foreach (GameObject o in objects.ToList()) if (o.transform.parent is null && !o.keep && !o.prefab) DestroyNow(o);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Report(e); return; }
            c.waiting = c.routine.Current;
            if (c.waiting is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        /// <summary>
        /// Any other yielded value resumes on the next frame, and that includes an AsyncOperation
        /// even while isDone is false. Unity holds a coroutine that yields an AsyncOperation until
        /// the operation finishes.
        /// </summary>
        static bool Ready(Coroutine c) => c.waiting switch
        {
            WaitForSeconds _ => Time.time >= c.resumeAt - 1e-5f,
            WaitUntil u => u.predicate(),
            Coroutine other => other.done,
            _ => true
        };

        internal static bool Live(Component c) => !c.destroyed && !Dying(c) && !c.gameObject.prefab && c.gameObject.activeInHierarchy;

        internal static bool Dying(Component c)
        {
            if (c.dying) return true;
            for (Transform t = c.transform; t is not null; t = t.parent) if (t.gameObject.dying) return true;
            return false;
        }

        /// <summary>
        /// Scripts are called in ascending id order. Unity promises no order between scripts unless
        /// one is set in its script execution order settings.
        /// </summary>
        static List<Component> Running() => objects.Where(o => !o.prefab && o.activeInHierarchy).SelectMany(o => o.components)
            .Where(c => Live(c) && c.awoken && (c is not Behaviour b || b.enabled)).OrderBy(c => c.id).ToList();

        // One frame of 0.02 s: scene loading, Start, FixedUpdate, physics, Update, coroutines, LateUpdate, destroys.
        public static void Frame()
        {
            Time.Advance();
            SceneManagement.SceneManager.Tick();
            foreach (Component c in Running()) if (!c.started && Live(c)) { c.started = true; Send(c, "Start"); }
            foreach (Component c in Running()) if (c.started && Live(c)) Send(c, "FixedUpdate");
            Physics2D.Step(Time.deltaTime);
            foreach (Component c in Running()) if (c.started && Live(c)) Send(c, "Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.stopped || c.owner == null || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (c.frame != Time.frameCount && Ready(c)) Step(c);
                if (c.done) coroutines.Remove(c);
            }
            foreach (Component c in Running()) if (c.started && Live(c)) Send(c, "LateUpdate");
            Input.EndFrame();
            Physics2D.Triggers();
            List<Object> dead = toDestroy.ToList();
            toDestroy.Clear();
            foreach (Object o in dead) DestroyNow(o);
        }

        // Sends a message to every live script of every object (OnLevelWasLoaded, OnApplicationQuit).
        public static void SendAll(string message, params object[] args)
        {
            foreach (GameObject o in objects.ToList())
                if (!o.prefab && o.activeInHierarchy) foreach (Component c in o.components.ToList()) if (!c.destroyed) Send(c, message, args);
        }

        // Calls a method of a script by name, as Unity's messages, animation events and UnityEvents do.
        internal static object Send(Object target, string message, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), message);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = ps.Select((p, i) => i < args.Length && args[i] != null ? (p.ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], p.ParameterType)) : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try
            {
                object result = m.Invoke(target, values);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        public static void Report(Exception e) => Console.WriteLine($"[{Time.time:0.00}] Exception: {e.GetType().Name}: {e.Message}{Environment.NewLine}{e.StackTrace}");
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waiting;
        internal float resumeAt;
        internal int frame;
        internal bool done, stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
