// Stand-in for the game engine's player loop (UnityEngine): message methods by reflection, the component
// lifecycle, coroutines, deferred Destroy, and a frame loop that the start runs paced and tests step.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
        protected internal virtual bool keepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected internal set; } = true;
        protected internal override bool keepWaiting => !isDone;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal bool atEndOfFrame, done;
        protected internal override bool keepWaiting => !done;
    }

    public static class EngineLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Raised once per frame after every Update, before LateUpdate (tweens, network pumps).</summary>
        public static event Action OnUpdate;
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by the game's message methods and coroutines; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Post(Action action) => posted.Enqueue(action);

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.InPrefab).ToArray();

        // The game's own types and the stand-ins' come before any other assembly's of the same name.
        public static Type FindType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .OrderBy(a => a.GetName().Name == "Game" ? 0 : a == typeof(Object).Assembly ? 1 : 2).ToArray();
            return assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null)
                ?? assemblies.SelectMany(SafeTypes).FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t))
                ?? assemblies.SelectMany(SafeTypes).FirstOrDefault(t => t.Name == name);
        }

        internal static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methods[(type, name)] = m;
            }
        }

        /// <summary>Calls a message method (Awake, Update, OnJoinedRoom, ...) if the object defines it; an IEnumerator result runs as a coroutine.</summary>
        internal static object Message(Object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Message(mb, "Awake", null);
            if (mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) Message(mb, "OnEnable", null);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.InPrefab) return;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive)
                {
                    if (!mb.awoken) Awaken(mb);
                    else if (mb.enabled) Message(mb, "OnEnable", null);
                }
                else if (mb.awoken && mb.enabled)
                {
                    Message(mb, "OnDisable", null);
                    StopCoroutine(mb, null, null, null, true);
                }
            }
            foreach (var ch in go.tr.children.ToArray())
                if (ch.gameObject.selfActive) ActiveChanged(ch.gameObject, nowActive);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroy.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.tr.children.ToArray()) DestroyNow(ch.gameObject);
                bool active = go.activeInHierarchy && !go.InPrefab;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.tr.parentTr?.children.Remove(go.tr);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.go.activeInHierarchy && !c.go.InPrefab);
                c.go.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) Message(obj, "OnDestroy", null);
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (active && mb.enabled) Message(mb, "OnDisable", null);
                StopCoroutine(mb, null, null, null, true);
                Message(mb, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string name, bool all = false)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && (all || c == co || (routine != null && c.routine == routine) || (name != null && c.routine?.GetType().Name.Contains("<" + name + ">") == true)))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
        }

        static void Advance(Coroutine co)
        {
            co.waitingOn = null; co.atEndOfFrame = false; co.resumeAt = 0;
            while (!co.done)
            {
                if (co.owner.destroyed) { Finish(co); return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(co); return; }
                if (!more) { co.stack.Pop(); if (co.stack.Count == 0) { Finish(co); return; } continue; }
                var y = top.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.atEndOfFrame = true; return;
                    case YieldInstruction yi: if (yi.keepWaiting) { co.waitingOn = yi; return; } continue;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.atEndOfFrame != endOfFrame) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (co.waitingOn is YieldInstruction yi && yi.keepWaiting) continue;
                if (Time.time < co.resumeAt) continue;
                Advance(co);
            }
        }

        // ---- the frame ----
        static MonoBehaviour[] Behaviours() =>
            objects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy && !g.InPrefab)
                   .SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray())
                   .Where(b => !b.destroyed && b.enabled && b.awoken).ToArray();

        static void Each(string message)
        {
            foreach (var b in Behaviours())
                if (!b.destroyed && b.isActiveAndEnabled && b.started) Message(b, message, null);
        }

        /// <summary>Runs one frame with the delta time that the target frame rate gives.</summary>
        public static void Step() => Step(Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f);

        public static void Step(float deltaTime)
        {
            while (posted.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Report(e); }
            }
            Time.Advance(deltaTime);
            foreach (var b in Behaviours())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Message(b, "Start", null); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try { Each("FixedUpdate"); } finally { Time.inFixedStep = false; }
            }
            Each("Update");
            RunCoroutines(false);
            try { OnUpdate?.Invoke(); } catch (Exception e) { Report(e); }
            Each("LateUpdate");
            RunCoroutines(true);
            foreach (var d in pendingDestroy.ToArray())
                if (d.at <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Runs frames paced to the target frame rate until Application.Quit.</summary>
        public static void RunUntilQuit()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!QuitRequested)
            {
                float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
                var next = clock.Elapsed.TotalSeconds + dt;
                Step(dt);
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            foreach (var b in Behaviours()) Message(b, "OnApplicationQuit", null);
        }

        /// <summary>Destroys every object and clears the queues, for a fresh scene (tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.tr.parentTr == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            while (posted.TryDequeue(out _)) { }
            Exceptions.Clear();
            QuitRequested = false;
        }
    }
}
