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
        private static readonly List<KeyValuePair<double, Object>> delayedDestroys = new List<KeyValuePair<double, Object>>();
        private static readonly List<GameObject> prefabs = new List<GameObject>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        private static long updateCounter;
        private static long fixedCounter;
        private static long endOfFrameCounter;
        private static bool inFixedUpdate;

        private sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double at;
            public float repeat;
            public bool cancelled;
        }

        // While true, new GameObjects are created as prefab assets (outside the scene, no messages).
        public static bool PrefabMode { get; set; }

        // ---------- Prefabs ----------

        // Detaches root from its parent and turns its whole hierarchy into a prefab asset.
        public static void MakePrefab(GameObject root)
        {
            root.transform.SetParentRaw(null);
            MarkPrefab(root);
            if (!prefabs.Contains(root)) prefabs.Add(root);
        }

        public static bool IsPrefab(GameObject go) { return go != null && go.isPrefab; }

        private static void MarkPrefab(GameObject root)
        {
            foreach (Transform t in Hierarchy(root))
            {
                GameObject g = t.go;
                g.isPrefab = true;
                foreach (Component c in g.components)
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

        // ---------- Frames ----------

        public static void Frame(float deltaTime)
        {
            Stopwatch clock = Stopwatch.StartNew();
            bool pacing = WWW.Pending > 0;

            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = deltaTime;
            Time.deltaTimeValue = deltaTime * Time.timeScale;
            Time.timeD += Time.deltaTimeValue;
            Time.unscaledTimeD += deltaTime;
            Time.realtimeD += deltaTime;
            Compact();

            RunDelayedDestroys();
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
                    StepBodies(Time.fixedDeltaTime);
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
            RunInvocations();
            ResumeCoroutines(Phase.Update);
            CallAll("LateUpdate");
            endOfFrameCounter++;
            ResumeCoroutines(Phase.EndOfFrame);
            Input.EndFrame();

            if (pacing || WWW.Pending > 0)
            {
                double remaining = deltaTime * 1000.0 - clock.Elapsed.TotalMilliseconds;
                if (remaining > 0) Thread.Sleep(TimeSpan.FromMilliseconds(remaining));
            }
        }

        // Runs frames of `step` seconds until `seconds` of unscaled time have passed.
        public static void Run(float seconds, float step = 1f / 60f)
        {
            double done = 0;
            while (done < seconds - 1e-6)
            {
                float dt = (float)Math.Min(step, seconds - done);
                Frame(dt);
                done += dt;
            }
        }

        // Runs frames until the condition holds or maxSeconds of unscaled time have passed; returns the condition.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float step = 1f / 60f)
        {
            double done = 0;
            while (!condition())
            {
                if (done >= maxSeconds) return false;
                Frame(step);
                done += step;
            }
            return true;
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
            delayedDestroys.Clear();
            prefabs.Clear();
            invocations.Clear();
            updateCounter = 0;
            fixedCounter = 0;
            endOfFrameCounter = 0;
            inFixedUpdate = false;
            PrefabMode = false;
            Time.Reset();
            Input.Reset();
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.isDestroyed = true;
            foreach (Component c in g.components) c.isDestroyed = true;
        }

        // ---------- Messages the engine would send ----------

        public static void TriggerEnter(GameObject target, Collider other) { target.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver); }
        public static void TriggerStay(GameObject target, Collider other) { target.SendMessage("OnTriggerStay", other, SendMessageOptions.DontRequireReceiver); }
        public static void TriggerExit(GameObject target, Collider other) { target.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver); }
        public static void CollisionEnter(GameObject target, Collision collision) { target.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver); }
        public static void CollisionStay(GameObject target, Collision collision) { target.SendMessage("OnCollisionStay", collision, SendMessageOptions.DontRequireReceiver); }
        public static void CollisionExit(GameObject target, Collision collision) { target.SendMessage("OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver); }

        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void ApplicationFocus(bool focused) { Broadcast("OnApplicationFocus", focused); }
        public static void ApplicationQuit() { Broadcast("OnApplicationQuit", null); }

        private static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.isDestroyed || !mb.go.IsLive || !mb.go.activeInHierarchy) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, arg == null ? 0 : 1) ?? FindMethod(mb.GetType(), method, 0);
                if (m != null) Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }

        // ---------- Scene bookkeeping ----------

        internal static void AddToScene(GameObject g)
        {
            scene.Add(g);
            g.inSceneList = true;
        }

        // A component joined a live scene object.
        internal static void OnAttached(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Rigidbody rb) bodies.Add(rb);
        }

        // A copy made by Instantiate is complete: it joins the scene.
        internal static void FinishBuilding(GameObject root, bool asPrefab)
        {
            List<Transform> all = Hierarchy(root);
            foreach (Transform t in all)
            {
                GameObject g = t.go;
                g.building = false;
                if (asPrefab)
                {
                    g.isPrefab = true;
                    continue;
                }
                foreach (Component c in g.components) OnAttached(c);
            }
            if (!asPrefab) RefreshHierarchy(root);
        }

        internal static void OnReparented(GameObject g)
        {
            if (g == null) return;
            Transform p = g.transform.parentValue;
            if (p != null && p.go.isPrefab && !g.isPrefab)
            {
                MarkPrefab(g);
                return;
            }
            if (g.IsLive) RefreshHierarchy(g);
        }

        private static void Compact()
        {
            scene.RemoveAll(g => g.isDestroyed || g.isPrefab);
            behaviours.RemoveAll(mb => mb.isDestroyed || mb.go == null || !mb.go.IsLive);
            bodies.RemoveAll(b => b.isDestroyed || b.go == null || !b.go.IsLive);
            coroutines.RemoveAll(co => co.done);
            invocations.RemoveAll(i => i.cancelled);
        }

        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>(scene.Count);
            foreach (GameObject g in scene)
            {
                if (g.IsLive) list.Add(g);
            }
            return list;
        }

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

        internal static Object FindFirst(Type type, bool includeInactive)
        {
            foreach (GameObject g in scene.ToArray())
            {
                if (!g.IsLive || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) return g;
                foreach (Component c in g.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        internal static List<Object> FindAll(Type type, bool includeInactive)
        {
            var list = new List<Object>();
            foreach (GameObject g in scene.ToArray())
            {
                if (!g.IsLive || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) list.Add(g);
                foreach (Component c in g.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) list.Add(c);
                }
            }
            return list;
        }

        // ---------- Lifecycle ----------

        internal static void RefreshHierarchy(GameObject root)
        {
            if (!root.IsLive) return;
            foreach (Transform t in Hierarchy(root))
            {
                GameObject g = t.go;
                if (!g.IsLive) continue;
                foreach (Component c in g.components.ToArray())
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
                object result = Call(mb, "Start");
                if (result is IEnumerator routine && mb.enabledNotified) StartCoroutine(mb, routine);
            }
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started || !mb.enabledNotified || mb.isDestroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, 0);
                if (m != null) Invoke(mb, m, null);
            }
        }

        private static object Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            return m == null ? null : Invoke(mb, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Instance method by name with the given parameter count, any visibility, most derived first.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out MethodInfo cached)) return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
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
                if (one != null)
                {
                    Type p = one.GetParameters()[0].ParameterType;
                    if (value == null ? !p.IsValueType : p.IsInstanceOfType(value))
                    {
                        received = true;
                        Invoke(mb, one, new[] { value });
                        continue;
                    }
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
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            if (obj is GameObject g)
            {
                DestroyGameObject(g);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.isDestroyed = true;
            }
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
                foreach (Transform t in all)
                {
                    foreach (Component c in t.go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed) Call(mb, "OnDestroy");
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
                if (c.go != null && c.go.IsLive)
                {
                    if (mb.enabledNotified)
                    {
                        mb.enabledNotified = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                StopAllCoroutines(mb);
            }
            c.isDestroyed = true;
            if (c.go != null) c.go.components.Remove(c);
        }

        internal static void DestroyDelayed(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t <= 0f)
            {
                DestroyObject(obj);
                return;
            }
            delayedDestroys.Add(new KeyValuePair<double, Object>(Time.timeD + t, obj));
        }

        private static void RunDelayedDestroys()
        {
            if (delayedDestroys.Count == 0) return;
            foreach (var entry in delayedDestroys.ToArray())
            {
                if (entry.Key <= Time.timeD)
                {
                    delayedDestroys.Remove(entry);
                    DestroyObject(entry.Value);
                }
            }
        }

        // ---------- Physics (no simulation: bodies drift by their velocity) ----------

        private static void StepBodies(float dt)
        {
            foreach (Rigidbody rb in bodies.ToArray())
            {
                if (rb.isDestroyed || rb.go == null || !rb.go.IsLive || !rb.go.activeInHierarchy) continue;
                rb.Step(dt);
            }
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
            if (owner.isDestroyed || owner.go == null || !owner.go.IsLive || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.yieldUpdate = updateCounter;
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour o = co.owner;
            return !o.isDestroyed && o.go != null && o.go.IsLive && o.go.activeInHierarchy;
        }

        private static void Step(Coroutine co)
        {
            if (co.done) return;
            if (!OwnerAlive(co))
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
                case WaitForSecondsRealtime r:
                    r.Begin();
                    break;
                case Coroutine c:
                    if (!c.done) c.waiter = co;
                    break;
                case CustomYieldInstruction _:
                    break;
                case IEnumerator e:
                    Coroutine child = StartCoroutine(co.owner, e);
                    if (child == null)
                    {
                        co.waitFor = null;
                    }
                    else
                    {
                        co.implicitChild = child;
                        co.waitFor = child;
                        if (!child.done) child.waiter = co;
                    }
                    break;
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.waitFor;
            switch (phase)
            {
                case Phase.Fixed:
                    return y is WaitForFixedUpdate && co.yieldFixed < fixedCounter;
                case Phase.EndOfFrame:
                    return y is WaitForEndOfFrame && co.yieldEndOfFrame < endOfFrameCounter;
            }
            if (co.yieldUpdate >= updateCounter) return false;
            switch (y)
            {
                case null:
                    return true;
                case WaitForSeconds _:
                    return Time.timeAsDouble >= co.resumeAt;
                case WaitForFixedUpdate _:
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine c:
                    return c.done;
                case CustomYieldInstruction cy:
                    return !cy.keepWaiting;
                default:
                    return true;
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            if (coroutines.Count == 0) return;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!OwnerAlive(co))
                {
                    Stop(co);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co, phase);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    continue;
                }
                if (ready) Step(co);
            }
        }

        private static void Stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            if (co.implicitChild != null) Stop(co.implicitChild);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner == owner && ReferenceEquals(co.routine, routine)) Stop(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co == null || co.done) return;
            if (ReferenceEquals(co.owner, owner)) Stop(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner == owner && co.methodName == methodName) Stop(co);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && ReferenceEquals(co.owner, owner)) Stop(co);
            }
        }

        // ---------- Invoke ----------

        internal static void InvokeLater(MonoBehaviour target, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { target = target, method = method, at = Time.timeAsDouble + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (Invocation i in invocations)
            {
                if (ReferenceEquals(i.target, target) && (method == null || i.method == method)) i.cancelled = true;
            }
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (Invocation i in invocations)
            {
                if (!i.cancelled && ReferenceEquals(i.target, target) && i.method == method) return true;
            }
            return false;
        }

        private static void RunInvocations()
        {
            if (invocations.Count == 0) return;
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.cancelled || i.at > Time.timeAsDouble) continue;
                if (i.target.isDestroyed)
                {
                    i.cancelled = true;
                    continue;
                }
                if (i.repeat > 0f) i.at += i.repeat;
                else i.cancelled = true;
                MethodInfo m = FindMethod(i.target.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else Invoke(i.target, m, null);
            }
        }
    }

    public static class Time
    {
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static double realtimeD;
        internal static double fixedTimeD;
        internal static bool inFixedStep;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static int frameCountValue;
        private static float timeScaleValue = 1f;
        private static float fixedDeltaTimeValue = 0.02f;

        // Inside FixedUpdate, time and deltaTime report the fixed step's values, as in Unity.
        public static float time { get { return (float)timeAsDouble; } }
        public static double timeAsDouble { get { return inFixedStep ? fixedTimeD : timeD; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTimeValue : deltaTimeValue; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaTimeValue; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static double unscaledTimeAsDouble { get { return unscaledTimeD; } }
        public static float realtimeSinceStartup { get { return (float)realtimeD; } }
        public static double realtimeSinceStartupAsDouble { get { return realtimeD; } }
        public static float fixedTime { get { return (float)fixedTimeD; } }
        public static double fixedTimeAsDouble { get { return fixedTimeD; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get { return frameCountValue; } }
        public static bool inFixedTimeStep { get { return inFixedStep; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int captureFramerate { get; set; }

        public static float fixedUnscaledDeltaTime
        {
            get { return timeScaleValue > 0f ? fixedDeltaTimeValue / timeScaleValue : fixedDeltaTimeValue; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDeltaTimeValue; }
            set { fixedDeltaTimeValue = Math.Max(value, 0.0001f); }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. The value cannot be negative.");
                    return;
                }
                timeScaleValue = value;
            }
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledTimeD = 0;
            realtimeD = 0;
            fixedTimeD = 0;
            inFixedStep = false;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            frameCountValue = 0;
            timeScaleValue = 1f;
            fixedDeltaTimeValue = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        // Host-facing: the pointer position in pixels.
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return false; } }
        public static int touchCount { get { return 0; } }
        public static bool anyKey { get { return held.Count > 0 || down.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // No axes or virtual buttons are configured: they read as idle.
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        // Host-facing: the key counts as pressed down during the next frame only.
        public static void SetKeyDown(KeyCode key) { down.Add(key); }

        // Host-facing: holds or releases a key (down/up events fire on the next frame).
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                if (held.Add(key)) down.Add(key);
            }
            else if (held.Remove(key))
            {
                up.Add(key);
            }
        }

        // Host-facing: holds or releases a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool isHeld) { SetKey(KeyCode.Mouse0 + button, isHeld); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }
}
