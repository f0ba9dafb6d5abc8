// Unity engine stand-in: the player loop that Unity runs for the scripts. The host and tests call
// NewScene, build their objects, StartScene, then Step frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Runs the player loop for the scripts. Each Step advances the clock, runs posted await
    /// continuations and pending Starts, then FixedUpdate, rigidbodies, Update, animators, due
    /// Invokes and coroutines. Objects queued for destruction during the frame are destroyed at its
    /// end. Script messages are found by name through reflection and are called in execution order,
    /// then in creation order.
    /// </summary>
    public static class Runtime
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly List<InvokeState> invokes = new List<InvokeState>();
        static readonly HashSet<Object> destroyQueue = new HashSet<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        static int nextId;
        internal static int loading;

        // Exceptions the scripts threw; Unity logs them and goes on with the frame.
        public static readonly List<Exception> exceptions = new List<Exception>();

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(g => !g.destroyed).ToList(); }
        }

        // An empty scene: the objects of the last one are dropped and time starts again.
        public static void NewScene()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            exceptions.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.Clear();
            Random.InitState(Environment.TickCount);
            loading = 1;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Loads the scene built since NewScene: every Awake (with OnEnable) before any Start.
        public static void StartScene()
        {
            loading = 0;
            foreach (MonoBehaviour mb in Sorted())
            {
                if (mb.gameObject.activeInHierarchy && !mb.awoken) Enable(mb);
            }
        }

        public static void Run(float seconds, float step = 1f / 60f)
        {
            int frames = (int)Math.Round(seconds / step);
            for (int i = 0; i < frames; i++) Step(step);
        }

        public static void Step(float step = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = step;
            Time.fixedDeltaTime = step;
            Time.time += step;
            Time.frameCount++;
            context.Drain();
            StartPending();

            // Unlike Unity, whose FixedUpdate runs on its own fixed timestep (zero, one or several
            // times in a frame), this stub runs it exactly once per Step, with fixedDeltaTime set
            // to the frame step.
            foreach (MonoBehaviour mb in Sorted()) if (Running(mb)) Call(mb, "FixedUpdate", null);
            foreach (Rigidbody rb in Components<Rigidbody>()) rb.Simulate(step);
            foreach (MonoBehaviour mb in Sorted()) if (Running(mb) && mb.started) Call(mb, "Update", null);
            foreach (Animator a in Components<Animator>()) a.Advance(step);

            foreach (InvokeState inv in invokes.ToList())
            {
                if (inv.owner.destroyed || inv.due > Time.time + 1e-5f) continue;
                Call(inv.owner, inv.method, null);
                if (inv.rate > 0) inv.due += inv.rate;
                else invokes.Remove(inv);
            }

            foreach (CoroutineState c in coroutines.ToList())
            {
                if (c.stopped || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (c.Ready()) Advance(c);
            }

            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            Input.Clear();
        }

        // Non-Unity extra: Start for each running script that has not had it yet (the host runs it
        // before a click, as Unity handles input after the pending Starts).
        public static void StartPending()
        {
            List<MonoBehaviour> live;
            while ((live = Sorted().Where(b => !b.started && Running(b)).ToList()).Count > 0)
            {
                foreach (MonoBehaviour mb in live)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        // Sends a message such as OnApplicationFocus to every running script.
        public static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in Sorted()) if (Running(mb)) Call(mb, message, new[] { value });
        }

        // Non-Unity extra: whether a script has coroutines not yet ended (the host waits on them).
        public static bool HasCoroutines(MonoBehaviour owner)
        {
            return coroutines.Any(c => c.owner == owner && !c.stopped);
        }

        static bool Running(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy;
        }

        static IEnumerable<MonoBehaviour> Sorted()
        {
            return behaviours.Where(b => !b.destroyed).OrderBy(b => b.order).ThenBy(b => b.id).ToList();
        }

        static IEnumerable<T> Components<T>() where T : Component
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => !(c is Behaviour b) || b.enabledFlag).ToList();
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            mb.id = nextId++;
            mb.order = mb.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            behaviours.Add(mb);
            if (loading == 0 && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Activated(GameObject g)
        {
            if (loading > 0) return;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabledFlag && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable", null);
        }

        // Leaving the hierarchy stops an object's coroutines, as in Unity.
        internal static void Deactivated(GameObject g)
        {
            if (loading > 0) return;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.enabledFlag && mb.awoken) Call(mb, "OnDisable", null);
                coroutines.RemoveAll(c => c.owner == mb);
            }
        }

        internal static void QueueDestroy(Object o)
        {
            destroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            // A destroyed component is only marked and detached here, so its script gets neither
            // OnDisable nor OnDestroy. Unity sends both to a destroyed MonoBehaviour that was
            // active and enabled.
            if (o is Component comp)
            {
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            GameObject g = (GameObject)o;
            List<GameObject> subtree = g.transform.Subtree().Select(t => t.gameObject).ToList();
            foreach (GameObject child in subtree)
            {
                if (child.activeInHierarchy) Deactivated(child);
            }
            foreach (GameObject child in subtree)
            {
                foreach (MonoBehaviour mb in child.components.OfType<MonoBehaviour>())
                {
                    if (mb.awoken) Call(mb, "OnDestroy", null);
                }
            }
            g.transform.SetParent(null, false);
            foreach (GameObject child in subtree)
            {
                child.destroyed = true;
                foreach (Component c in child.components) c.destroyed = true;
                objects.Remove(child);
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        // Calls a message by name at any access level; a missing method is not an error.
        internal static object Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name + argCount), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= argCount)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
            }
            methods[(type, name + argCount)] = found;
            return found;
        }

        public static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            CoroutineState c = new CoroutineState { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(CoroutineState c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more || c.stopped)
            {
                coroutines.Remove(c);
                return;
            }
            c.Wait(c.routine.Current);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (CoroutineState c in coroutines.Where(k => k.owner == owner && k.methodName == methodName)) c.stopped = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new InvokeState { owner = owner, method = method, due = Time.time + delay, rate = rate });
        }

        class CoroutineState : Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string methodName;
            object waitingOn;
            float resumeAt;
            int startFrame;

            public void Wait(object instruction)
            {
                waitingOn = instruction;
                startFrame = Time.frameCount;
                if (instruction is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            }

            // A wait never ends in the frame it began.
            public bool Ready()
            {
                if (Time.frameCount <= startFrame) return false;
                if (waitingOn is WaitForSeconds) return Time.time + 1e-5f >= resumeAt;
                if (waitingOn is AsyncOperation op) return op.isDone;
                // Any other yielded value, a nested Coroutine included, resumes on the next frame
                // in this stub. Unity instead waits for a yielded coroutine to finish.
                return true;
            }
        }

        class InvokeState
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float rate;
        }

        // Like Unity's, it runs continuations of the scripts' awaits on the main loop.
        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue((d, state));
            }

            public void Drain()
            {
                while (queue.TryDequeue(out (SendOrPostCallback callback, object state) item))
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
        }
    }
}
