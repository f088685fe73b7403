// Stand-in for the Unity engine (UnityEngine): the host loop that plays the engine's part (lifecycle messages, frames, coroutines). Not the real engine; it lets the game's code run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Host-facing: not part of Unity's API. Tests and tools drive the "engine" through it.
    public static class Host
    {
        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<GameObject> prefabs = new List<GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        private static long updateCounter;
        private static long fixedCounter;
        private static long endOfFrameCounter;
        private static bool inFixedUpdate;

        // Detaches root from its parent and turns its whole hierarchy into a prefab asset.
        public static void MakePrefab(GameObject root)
        {
            root.transform.SetParentRaw(null);
            MarkPrefab(root);
            if (!prefabs.Contains(root)) prefabs.Add(root);
        }

        private static void MarkPrefab(GameObject root)
        {
            foreach (Transform t in Hierarchy(root))
            {
                t.go.isPrefab = true;
                foreach (Component c in t.go.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.enabledNotified = false;
                        mb.startQueued = false;
                        StopAllCoroutines(mb);
                    }
                }
            }
        }

        public static void Frame(float deltaTime)
        {
            Stopwatch clock = Stopwatch.StartNew();
            bool pacing = WWW.Pending > 0;

            // Unity caps a frame's delta with Time.maximumDeltaTime, but here the whole deltaTime
            // is added, so one long frame runs every fixed step it covers, however many that is.
            Time.deltaTimeValue = deltaTime * Time.timeScale;
            Time.timeD += Time.deltaTimeValue;
            Compact();
            RunStarts();

            // Fixed steps: one per fixedDeltaTime of game time.
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                fixedCounter++;
                Time.inFixedStep = true;
                try
                {
                    inFixedUpdate = true;
                    CallAll("FixedUpdate");
                    inFixedUpdate = false;
                    foreach (Rigidbody rb in bodies.ToArray())
                    {
                        if (!rb.isDestroyed && rb.go != null && rb.go.IsLive && rb.go.activeInHierarchy) rb.Step(Time.fixedDeltaTime);
                    }
                    ResumeCoroutines(Phase.Fixed);
                }
                finally
                {
                    inFixedUpdate = false;
                    Time.inFixedStep = false;
                }
            }

            updateCounter++;
            CallAll("Update");
            ResumeCoroutines(Phase.Update);
            CallAll("LateUpdate");
            endOfFrameCounter++;
            ResumeCoroutines(Phase.EndOfFrame);
            Input.down.Clear();

            // While a request is pending, game time keeps pace with the real clock.
            if (pacing || WWW.Pending > 0)
            {
                double remaining = deltaTime * 1000.0 - clock.Elapsed.TotalMilliseconds;
                if (remaining > 0) Thread.Sleep(TimeSpan.FromMilliseconds(remaining));
            }
        }

        // Destroys every scene object and prefab without messages and resets Time and Input.
        public static void Clear()
        {
            foreach (GameObject g in scene.ToArray()) MarkDestroyed(g);
            foreach (GameObject g in prefabs.ToArray())
            {
                foreach (Transform t in Hierarchy(g)) MarkDestroyed(t.go);
            }
            foreach (Coroutine co in coroutines) co.done = true;
            scene.Clear();
            behaviours.Clear();
            bodies.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            prefabs.Clear();
            updateCounter = 0;
            fixedCounter = 0;
            endOfFrameCounter = 0;
            inFixedUpdate = false;
            Time.Reset();
            Input.held.Clear();
            Input.down.Clear();
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.isDestroyed = true;
            foreach (Component c in g.components) c.isDestroyed = true;
        }

        // ---------- Scene bookkeeping ----------

        internal static void AddToScene(GameObject g) { scene.Add(g); }

        // A component joined a live scene object.
        internal static void OnAttached(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Rigidbody rb) bodies.Add(rb);
        }

        // A copy made by Instantiate is complete: it joins the scene.
        internal static void FinishBuilding(GameObject root)
        {
            foreach (Transform t in Hierarchy(root))
            {
                t.go.building = false;
                foreach (Component c in t.go.components) OnAttached(c);
            }
            RefreshHierarchy(root);
        }

        internal static void OnReparented(GameObject g)
        {
            Transform p = g.transform.parentValue;
            if (p != null && p.go.isPrefab && !g.isPrefab) MarkPrefab(g);
            else if (g.IsLive) RefreshHierarchy(g);
        }

        private static void Compact()
        {
            scene.RemoveAll(g => g.isDestroyed || g.isPrefab);
            behaviours.RemoveAll(mb => mb.isDestroyed || mb.go == null || !mb.go.IsLive);
            bodies.RemoveAll(b => b.isDestroyed || b.go == null || !b.go.IsLive);
            coroutines.RemoveAll(co => co.done);
        }

        internal static List<GameObject> SceneObjects() { return scene.FindAll(g => g.IsLive); }

        // Pre-order list of a hierarchy's transforms.
        internal static List<Transform> Hierarchy(GameObject root)
        {
            var list = new List<Transform>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t);
                for (int i = t.childList.Count - 1; i >= 0; i--) stack.Push(t.childList[i]);
            }
            return list;
        }

        internal static Object FindFirst(Type type)
        {
            foreach (GameObject g in scene.ToArray())
            {
                if (!g.IsLive || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        // ---------- Lifecycle ----------

        internal static void RefreshHierarchy(GameObject root)
        {
            if (!root.IsLive) return;
            foreach (Transform t in Hierarchy(root))
            {
                if (!t.go.IsLive) continue;
                foreach (Component c in t.go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) RefreshBehaviour(mb);
                }
            }
        }

        // Brings one script's Awake/OnEnable/OnDisable state in line with its object's state.
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.isDestroyed || mb.go == null) return;
            GameObject g = mb.go;
            bool live = g.IsLive && g.activeInHierarchy;
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.isDestroyed) return;
                live = g.IsLive && g.activeInHierarchy;
            }
            bool on = live && mb.enabledValue;
            if (on && !mb.enabledNotified)
            {
                mb.enabledNotified = true;
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    pendingStart.Add(mb);
                }
                Call(mb, "OnEnable");
            }
            else if (!on && mb.enabledNotified)
            {
                mb.enabledNotified = false;
                Call(mb, "OnDisable");
            }
            if (!mb.isDestroyed && !(g.IsLive && g.activeInHierarchy)) StopAllCoroutines(mb);
        }

        private static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            MonoBehaviour[] list = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (MonoBehaviour mb in list)
            {
                mb.startQueued = false;
                if (mb.started || mb.isDestroyed || !mb.enabledNotified) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.enabledNotified && !mb.isDestroyed) Call(mb, method);
            }
        }

        private static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            // The return value is dropped, so a method such as an IEnumerator Start only creates
            // its iterator and its body never runs, whereas Unity runs an IEnumerator Start as a
            // coroutine.
            if (m != null) Invoke(mb, m, null);
        }

        // Exceptions in messages are logged, not thrown.
        private static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Instance method by name with the given parameter count, any visibility, most derived first.
        private static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
            }
            lock (methodCache)
            {
                methodCache[key] = found;
            }
            return found;
        }

        internal static bool SendMessageTo(GameObject g, string method, object value)
        {
            if (g == null || g.isDestroyed || !g.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
                MethodInfo one = FindMethod(mb.GetType(), method, 1);
                if (one != null && (value == null ? !one.GetParameters()[0].ParameterType.IsValueType : one.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                {
                    received = true;
                    Invoke(mb, one, new[] { value });
                    continue;
                }
                MethodInfo zero = FindMethod(mb.GetType(), method, 0);
                if (zero != null)
                {
                    received = true;
                    Invoke(mb, zero, null);
                }
                else if (one != null)
                {
                    Debug.LogError("Failed to call function " + method + " of class " + mb.GetType().Name + ": the parameter does not match.");
                    received = true;
                }
            }
            return received;
        }

        // ---------- Destroy ----------

        internal static void DestroyObject(Object obj)
        {
            // Unity's Destroy takes effect only after the current Update loop and sends OnDestroy,
            // but here OnDisable is sent and the objects are marked destroyed at once, and
            // OnDestroy is not called.
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject g) DestroyGameObject(g);
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
            else if (!(obj is Component)) obj.isDestroyed = true;
        }

        private static void DestroyGameObject(GameObject g)
        {
            List<Transform> all = Hierarchy(g);
            if (g.IsLive)
            {
                foreach (Transform t in all)
                {
                    foreach (Component c in t.go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.enabledNotified)
                        {
                            mb.enabledNotified = false;
                            Call(mb, "OnDisable");
                        }
                    }
                }
            }
            if (g.isDestroyed) return;
            g.transform.SetParentRaw(null);
            foreach (Transform t in all)
            {
                foreach (Component c in t.go.components)
                {
                    if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                }
                MarkDestroyed(t.go);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (c.go != null && c.go.IsLive && mb.enabledNotified)
                {
                    mb.enabledNotified = false;
                    Call(mb, "OnDisable");
                }
                StopAllCoroutines(mb);
            }
            c.isDestroyed = true;
            if (c.go != null) c.go.components.Remove(c);
        }

        // ---------- Coroutines ----------

        private enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!OwnerAlive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, yieldUpdate = updateCounter };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static bool OwnerAlive(MonoBehaviour o) { return !o.isDestroyed && o.go != null && o.go.IsLive && o.go.activeInHierarchy; }

        private static void Step(Coroutine co)
        {
            if (co.done) return;
            if (!OwnerAlive(co.owner))
            {
                Stop(co);
                return;
            }
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done) return;
            if (!more)
            {
                co.done = true;
                Coroutine waiter = co.waiter;
                if (waiter != null && !waiter.done && ReferenceEquals(waiter.waitFor, co)) Step(waiter);
                return;
            }
            Yielded(co, co.routine.Current);
        }

        private static void Yielded(Coroutine co, object y)
        {
            co.waitFor = y;
            co.implicitChild = null;
            co.yieldUpdate = updateCounter;
            co.yieldFixed = inFixedUpdate ? fixedCounter - 1 : fixedCounter;
            co.yieldEndOfFrame = endOfFrameCounter;
            switch (y)
            {
                case WaitForSeconds w:
                    co.resumeAt = Time.timeAsDouble + w.seconds;
                    break;
                case Coroutine c:
                    if (!c.done) c.waiter = co;
                    break;
                case IEnumerator e:
                    Coroutine child = StartCoroutine(co.owner, e);
                    co.waitFor = child;
                    co.implicitChild = child;
                    if (child != null && !child.done) child.waiter = co;
                    break;
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.waitFor;
            if (phase == Phase.Fixed) return y is WaitForFixedUpdate && co.yieldFixed < fixedCounter;
            if (phase == Phase.EndOfFrame) return y is WaitForEndOfFrame && co.yieldEndOfFrame < endOfFrameCounter;
            if (co.yieldUpdate >= updateCounter) return false;
            switch (y)
            {
                case WaitForSeconds _:
                    return Time.timeAsDouble >= co.resumeAt;
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine c:
                    return c.done;
                case WWW w:
                    return !w.keepWaiting;
                default:
                    return true;
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!OwnerAlive(co.owner)) Stop(co);
                else if (Ready(co, phase)) Step(co);
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co == null || co.done) return;
            co.done = true;
            if (co.implicitChild != null) Stop(co.implicitChild);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner == owner && ReferenceEquals(co.routine, routine)) Stop(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && ReferenceEquals(co.owner, owner)) Stop(co);
            }
        }
    }

    public static class Time
    {
        internal static double timeD;
        internal static double fixedTimeD;
        internal static bool inFixedStep;
        internal static float deltaTimeValue;

        // Inside FixedUpdate, time and deltaTime report the fixed step's values, as in Unity.
        public static float time { get { return (float)timeAsDouble; } }
        internal static double timeAsDouble { get { return inFixedStep ? fixedTimeD : timeD; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            timeD = 0;
            fixedTimeD = 0;
            inFixedStep = false;
            deltaTimeValue = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button) || down.Contains(KeyCode.Mouse0 + button); }

        // Host-facing: the key counts as pressed down during the next frame only.
        public static void SetKeyDown(KeyCode key) { down.Add(key); }

        // Host-facing: holds or releases a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool isHeld)
        {
            KeyCode key = KeyCode.Mouse0 + button;
            if (!isHeld) held.Remove(key);
            else if (held.Add(key)) down.Add(key);
        }
    }

    public enum KeyCode
    {
        C = 99,
        L = 108,
        S = 115,
        X = 120,
        Mouse0 = 323
    }
}
