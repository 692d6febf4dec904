// Stand-in for Unity's player loop, scene loading and prefab copying. The static class StandIn
// is not Unity's: it is the small host API that plays the engine's part for the example and the
// tests (reset, register and load scenes, run frames, queue main-thread work). See stubs/README.md.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static int building;
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(MonoBehaviour mb, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static Scene active = new Scene { name = "", buildIndex = -1 };
        internal static string pendingScene;
        internal static event Action tick;
        internal static event Action reset;
        static float fixedAccum;
        public static int frameCount;
        /// <summary>Everything Debug printed, and every exception it logged, in order.</summary>
        public static readonly List<string> log = new List<string>();
        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>Set by Application.Quit: no further frame runs.</summary>
        public static bool quit;

        /// <summary>Restarts the player: writes PlayerPrefs as on quit, destroys and forgets every object, scene, setting and service state.</summary>
        public static void Reset()
        {
            PlayerPrefs.Save();
            foreach (GameObject g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            all.Clear(); destroyQueue.Clear(); routines.Clear(); invokes.Clear(); scenes.Clear();
            while (mainThread.TryDequeue(out _)) { }
            log.Clear(); exceptions.Clear();
            active = new Scene { name = "", buildIndex = -1 }; pendingScene = null; quit = false;
            frameCount = 0; fixedAccum = 0; building = 0;
            Time.Reset(); Input.Reset(); PlayerPrefs.Load(); Application.Reset();
            SceneManager.activeSceneChangedReset();
            Physics.gravity = new Vector3(0, -9.81f, 0);
            reset?.Invoke();
        }

        internal static void OnReset(Action a) { reset += a; }
        internal static void OnTick(Action a) { tick += a; }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Loads a scene at once, as the player does with the first scene of the build.</summary>
        public static void LoadScene(string name) { pendingScene = name; DoSceneLoad(); }

        /// <summary>Makes a prefab asset: built with no messages, kept out of the scene and across loads.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            building++;
            var g = new GameObject(name);
            try { build(g); } finally { building--; }
            g.asset = true;
            return g;
        }

        /// <summary>Runs code on the main thread at the start of the next frame (services answer this way).</summary>
        public static void Post(Action a) => mainThread.Enqueue(a);

        public static void Frames(int n) { for (int i = 0; i < n && !quit; i++) Frame(); }
        public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60));
        /// <summary>Runs frames until the condition holds or the frame limit is reached; returns the condition.</summary>
        public static bool Until(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !quit; i++) { if (done()) return true; Frame(); }
            return done();
        }

        public static void Frame()
        {
            if (quit) return;
            DoSceneLoad();
            frameCount++;
            Time.Advance(1f / 60f);
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour m in Behaviours())
                    if (!m.started && Runs(m)) { m.started = true; again = true; Call(m, "Start"); }
            }
            for (int n = mainThread.Count; n > 0 && mainThread.TryDequeue(out Action a); n--) Guard(a);
            tick?.Invoke();
            fixedAccum += Time.unscaledDeltaTime * Time.timeScale;
            while (fixedAccum >= Time.fixedDeltaTime)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (MonoBehaviour m in Behaviours()) if (m.started && Runs(m)) Call(m, "FixedUpdate");
                Physics.Step();
                Time.inFixed = false;
            }
            foreach (MonoBehaviour m in Behaviours()) if (m.started && Runs(m)) Call(m, "Update");
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb) Call(inv.mb, inv.method);
            }
            foreach (Routine r in routines.ToList()) if (routines.Contains(r) && r.Ready()) Step(r);
            UI.GridLayoutGroup.LayoutAll();
            foreach (MonoBehaviour m in Behaviours()) if (m.started && Runs(m)) Call(m, "LateUpdate");
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            DoSceneLoad();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.activeInHierarchy;
        internal static IEnumerable<GameObject> Live() => all.Where(g => g.activeInHierarchy).ToList();
        static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        static void DoSceneLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene; pendingScene = null;
            int index = scenes.FindIndex(s => s.name == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            Scene old = active;
            foreach (GameObject g in all.Where(g => g.transform.parent == null && !g.keep && !g.asset).ToList()) DestroyNow(g);
            active = new Scene { name = name, buildIndex = index };
            building++;
            try { scenes[index].build(); } catch (Exception e) { Debug.LogException(e); } finally { building--; }
            WakeAll();
            SceneManager.FireChanged(old, active);
        }

        static void WakeAll()
        {
            foreach (GameObject g in Live()) foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) if (!m.awoken) WakeOne(m);
        }

        internal static void Wake(GameObject go)
        {
            if (building > 0) return;
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.components.ToList()) WakeOne(c);
        }
        internal static void WakeOne(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed) return;
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && m.gameObject.activeInHierarchy) Call(m, "OnEnable");
        }
        /// <summary>
        /// Deactivating only stops the coroutines of the behaviours at and below the object. Unlike
        /// Unity, no OnDisable message is sent here.
        /// </summary>
        internal static void Disable(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                foreach (var m in t.gameObject.components.OfType<MonoBehaviour>()) routines.RemoveAll(r => r.owner == m);
        }

        /// <summary>
        /// Unlike Unity, which sends OnDisable before OnDestroy to enabled, active behaviours, this
        /// destroy path only ever sends OnDestroy.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy");
                c.destroyed = true; c.gameObject.components.Remove(c);
                routines.RemoveAll(r => r.owner == c);
                return;
            }
            // Destroying a Transform here destroys its whole GameObject, while Unity refuses to
            // destroy a Transform component and logs an error.
            GameObject go = o as GameObject ?? (o as Component).gameObject;
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                foreach (var m in t.gameObject.components.OfType<MonoBehaviour>()) if (m.awoken) Call(m, "OnDestroy");
                foreach (var comp in t.gameObject.components) comp.destroyed = true;
                t.gameObject.destroyed = true;
                routines.RemoveAll(r => r.owner.gameObject == t.gameObject);
                all.Remove(t.gameObject);
            }
            go.transform._parent?.children.Remove(go.transform);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            if (methods.TryGetValue((t, name, args), out var mi)) return mi;
            for (Type b = t; b != null && mi == null; b = b.BaseType)
                mi = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(t, name, args)] = mi;
        }

        internal static bool Call(MonoBehaviour m, string name, params object[] args)
        {
            MethodInfo mi = FindMethod(m.GetType(), name, args.Length) ?? (args.Length > 0 ? FindMethod(m.GetType(), name, 0) : null);
            if (mi == null) return false;
            try
            {
                object r = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e) StartRoutine(m, e, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void Send(GameObject go, string name, object value, bool require)
        {
            bool any = false;
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList())
                any |= value == null ? Call(m, name) : Call(m, name, value);
            if (!any && require) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Sends a message by name to every behaviour of every active object (as Photon's callbacks are).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour m in Behaviours()) if (!m.destroyed) Call(m, name, args);
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- coroutines ----
        internal class Routine
        {
            public MonoBehaviour owner; public string method;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle = new Coroutine();
            public object wait; public float until; public int frame;
            public bool Ready()
            {
                if (frame >= frameCount) return false;
                switch (wait)
                {
                    case WaitForSeconds _: return Time.time >= until;
                    case Coroutine c: return c.done;
                    case AsyncOperation op: return op.isDone;
                    case WWW w: return w.isDone;
                    default: return true;
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
        {
            var r = new Routine { owner = owner, method = method };
            r.stack.Push(e);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); r.stack.Clear(); break; }
                if (!moved) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wait = y; r.frame = frameCount;
                if (y is WaitForSeconds w) r.until = Time.time + w.seconds;
                return;
            }
            r.handle.done = true;
            routines.Remove(r);
        }

        // ---- Instantiate ----
        internal static GameObject CloneHierarchy(GameObject src, Transform parent, Vector3? pos, Quaternion? rot, Action<GameObject> beforeWake)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = CopyObjects(src, map);
                foreach (var pair in map.ToList()) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) { copy.transform._parent = parent; parent.children.Add(copy.transform); }
                if (pos.HasValue) copy.transform.position = pos.Value;
                if (rot.HasValue) copy.transform.rotation = rot.Value;
            }
            finally { building--; }
            beforeWake?.Invoke(copy);
            Wake(copy);
            return copy;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
        {
            building++;
            var g = new GameObject(src.name) { active = src.active, tag = src.tag };
            building--;
            map[src] = g; map[src.transform] = g.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g; g.components.Add(n); map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CopyObjects(child.gameObject, map);
                cg.transform._parent = g.transform; g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly HashSet<string> engineOnly = new HashSet<string> { "<gameObject>k__BackingField", "destroyed", "awoken", "started", "_parent", "children" };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] SerializedFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (engine ? !engineOnly.Contains(f.Name) : (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        list.Add(f);
                }
            return fieldCache[t] = list.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object c) ? c : o;
                case string _: return v;
                case UnityEventBase ev: return ev.Copy(map);
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is Delegate) return v;
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in list) nl.Add(CloneValue(e, map));
                return nl;
            }
            if (t.IsSerializable && t.Assembly != typeof(object).Assembly)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map);
                return n;
            }
            // Any other reference is shared by the original and the copy: a dictionary, a delegate
            // (returned above) or an instance of a class not marked serializable. Unity does not
            // serialize these, so its clone keeps what the constructor and field initializers set.
            return v;
        }
    }
}
