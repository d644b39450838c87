// Stand-in for the Unity engine's player loop (UnityEngine): objects in the scene, their lifecycle
// (Awake, Start, Update, OnDestroy), coroutines, end-of-frame Destroy, and the frame loop that also
// drives the tween and entity stand-ins. Time moves by a fixed step each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float Step = 1f / 30f;
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<Component> awoken = new HashSet<Component>(), started = new HashSet<Component>();

        public static IEnumerable<GameObject> All(bool activeOnly)
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                if (activeOnly && !go.activeSelf) continue;
                yield return go;
                for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
        }

        public static void Frame()
        {
            // Time moves by the fixed Step each frame however much real time has passed, unlike
            // Unity, where Time.deltaTime is the measured length of the last frame.
            Time.time += Step;
            Time.deltaTime = Step;
            Input.BeginFrame();
            // Only Start and Update are sent each frame, and LateUpdate, FixedUpdate and OnEnable
            // are never called, unlike Unity, whose player loop calls them too.
            var live = All(true).SelectMany(g => g.comps).Where(c => c is MonoBehaviour).ToList();
            foreach (var c in live)
                if (Live(c) && started.Add(c)) Call(c, "Start");
            foreach (var c in live)
                if (Live(c) && started.Contains(c)) Call(c, "Update");
            Unity.Entities.World.UpdateAll();
            foreach (var co in coroutines.ToList()) co.Tick();
            DG.Tweening.DOTween.Update(Step);
            Input.EndFrame();
            FlushDestroy();
        }

        static bool Live(Component c) => ((MonoBehaviour)c).enabled && !c.destroyed && c.gameObject.activeInHierarchy;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Seconds(float s) { Frames((int)Math.Ceiling(s / Step)); }

        /// Runs frames until the condition holds, or gives up after the given real seconds (web replies are real).
        public static bool Until(Func<bool> condition, float realSeconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(realSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Frame();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// Empties the scene (calling OnDestroy), the entity world and the loaded views.
        public static void Reset()
        {
            foreach (var go in roots.ToList()) Object.Destroy(go);
            FlushDestroy();
            roots.Clear(); coroutines.Clear(); awoken.Clear(); started.Clear(); Errors.Clear();
            DG.Tweening.DOTween.KillAll();
            Resources.Clear();
            Unity.Entities.World.DefaultGameObjectInjectionWorld = null;
            Time.time = 0;
        }

        internal static void Wake(GameObject go)
        {
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (var c in go.comps.ToList())
                if (awoken.Add(c)) Call(c, "Awake");
            foreach (var t in go.transform.children.ToList()) Wake(t.gameObject);
        }

        /// Sends OnDisable to the awoken components of an object that is being deactivated, and of its active children.
        internal static void Disable(GameObject go)
        {
            // OnDisable goes to every awoken component, disabled behaviours included, unlike
            // Unity, which sends it only to enabled ones.
            foreach (var c in go.comps.ToList())
                if (awoken.Contains(c)) Call(c, "OnDisable");
            foreach (var t in go.transform.children.ToList())
                if (t.gameObject.activeSelf) Disable(t.gameObject);
        }

        internal static void Destroy(GameObject go)
        {
            if (!pendingDestroy.Contains(go)) pendingDestroy.Add(go);
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var go = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (go.destroyed) continue;
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var c in all.SelectMany(g => g.comps).ToList())
                {
                    if (awoken.Remove(c)) Call(c, "OnDestroy");
                    started.Remove(c);
                    c.destroyed = true;
                }
                foreach (var g in all) g.destroyed = true;
                go.transform.SetParent(null, false);
                roots.Remove(go);
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.children) Collect(t.gameObject, all);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Tick();
            return co;
        }

        internal static void Remove(Coroutine co) { coroutines.Remove(co); }

        public static IEnumerable<Type> AllTypes() => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        });

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// The most derived method of that name with at most one parameter, looked up once a type.
        public static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found)) methods[(type, name)] = found = Lookup(type, name);
            return found;
        }

        static MethodInfo Lookup(Type t, string name)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }

        /// Calls a method by name, the way the engine calls messages; errors are logged and kept, as the engine does.
        public static bool Call(object target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return false;
            var a = m.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null };
            Guard(() => m.Invoke(target, a));
            return true;
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogError(e.ToString());
            }
        }

        /// Sends a message to every component of every object, as the engine does for OnApplicationPause.
        public static void Broadcast(string method, object arg)
        {
            foreach (var c in All(true).SelectMany(g => g.comps).ToList()) Call(c, method, arg);
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool done => stack.Count == 0;

        internal void Tick()
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { Engine.Remove(this); return; }
            if (waiting is WaitForSeconds w && Time.time < w.until) return;
            if (waiting is AsyncOperation op && !op.isDone) return;
            if (waiting is Coroutine c && !c.done) return;
            waiting = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more = false;
                Engine.Guard(() => more = top.MoveNext());
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
                waiting = y;
                return;
            }
            Engine.Remove(this);
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }
}
