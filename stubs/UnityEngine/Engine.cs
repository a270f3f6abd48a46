// Stand-in for the Unity engine: the player loop (frames, lifecycle messages, coroutines, Instantiate's copy,
// end-of-frame Destroy) that the host drives. Not part of Unity's API; the host and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone { get { return done; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool finished, waitsForOperation;
        Func<bool> ready = () => true;
        int yieldedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Ready { get { return !finished && Time.frameCount > yieldedFrame && ready(); } }

        internal void Step()
        {
            if (finished) return;
            try
            {
                if (!routine.MoveNext()) { finished = true; return; }
            }
            catch (Exception e)
            {
                finished = true;
                Debug.LogException(e);
                return;
            }
            yieldedFrame = Time.frameCount;
            waitsForOperation = routine.Current is AsyncOperation;
            switch (routine.Current)
            {
                case WaitForSeconds w: { float until = Time.time + w.seconds; ready = () => Time.time >= until; break; }
                case WaitForSecondsRealtime w: { float until = Time.realtimeSinceStartup + w.seconds; ready = () => Time.realtimeSinceStartup >= until; break; }
                case AsyncOperation op: ready = () => op.isDone; break;
                case Coroutine c: ready = () => c.finished; break;
                default: ready = () => true; break;
            }
        }
    }

    public static class Engine
    {
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Set by Application.Quit; the host ends when it sees it.</summary>
        public static bool quitRequested { get; internal set; }
        public static string prefsPath = "playerprefs.json";
        public static string version = "1.0";
        public static int screenWidth = 720, screenHeight = 1280;
        public static float dpi = 320;

        /// <summary>True while a coroutine waits for a UnityWebRequest, until the frame that hands it the answer.</summary>
        public static bool requestsInFlight { get { return coroutines.Any(c => !c.finished && c.waitsForOperation); } }

        /// <summary>Forgets every object, coroutine and the clock, for a new scene in the same process.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            keys.Clear();
            quitRequested = false;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            PlayerPrefs.Reload();
        }

        /// <summary>The key is down and up during the next frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        /// <summary>Runs one frame: Start for new behaviours, Update, coroutines, then the frame's Destroy calls.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var b in behaviours.ToList())
            {
                if (!b.live || b.started) continue;
                b.started = true;
                if (Invoke(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
            }
            foreach (var b in behaviours.ToList())
                if (b.live && b.started) Invoke(b, "Update");
            foreach (var c in coroutines.ToList())
                if (c.Ready) c.Step();
            coroutines.RemoveAll(c => c.finished);
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            keys.Clear();
        }

        /// <summary>Sends a message such as OnApplicationFocus or OnApplicationQuit to every active behaviour.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToList())
                if (b.live) Invoke(b, message, args);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static object Invoke(Behaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = key.Item1; method == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            try
            {
                return method == null ? null : method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var go in Tree(child.gameObject)) yield return go;
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var go in Tree(root).ToList()) Refresh(go);
        }

        // Brings each behaviour's messages in line with its object's state: Awake once when first active,
        // OnEnable/OnDisable on each change; an object that leaves the hierarchy's active part stops its coroutines.
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (var b in go.components.OfType<Behaviour>().ToList())
            {
                if (b.destroyed) continue;
                if (active && !b.awoken && go.activeInHierarchy)
                {
                    b.awoken = true;
                    Invoke(b, "Awake");
                }
                bool live = go.activeInHierarchy && b.enabled && !b.destroyed;
                if (live && !b.live) { b.live = true; Invoke(b, "OnEnable"); }
                else if (!live && b.live) { b.live = false; Invoke(b, "OnDisable"); }
            }
            if (!go.activeInHierarchy)
                foreach (var c in coroutines) if (ReferenceEquals(c.owner.gameObject, go)) c.finished = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var component = (Component)obj;
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                if (component is Behaviour b) { if (b.live) { b.live = false; Invoke(b, "OnDisable"); } behaviours.Remove(b); }
                coroutines.ForEach(c => { if (ReferenceEquals(c.owner, obj)) c.finished = true; });
                return;
            }
            var all = Tree(go).ToList();
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.transform.parentTransform = null;
            foreach (var o in all)
            {
                o.destroyed = true;
                Refresh(o);
                foreach (var c in o.components) { c.destroyed = true; if (c is Behaviour b) behaviours.Remove(b); }
            }
        }

        // Instantiate: copies the whole tree of the original's object; references into that tree point at the copies,
        // every UnityEvent is a fresh one, serialized fields are copied and the rest keep their initial values.
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original is Component comp ? comp.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            foreach (var pair in map) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var copy = new GameObject(source.name, transform);
            CopyFields(source, copy, map);
            map[source] = copy;
            map[source.transform] = transform;
            foreach (var c in source.components.Where(c => c != source.transform)) map[c] = copy.Attach(c.GetType());
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = transform;
                transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>The fields Unity serializes, base class first: instance fields, public or [SerializeField], neither readonly nor [NonSerialized].</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))));
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                default: return value;
            }
        }
    }
}
