// Stand-in for Unity's player loop (Unity engine): the scene's objects, the messages sent to MonoBehaviours
// by reflection, coroutines, Invoke and end-of-frame destruction. The public members are the host's hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        class Invocation { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> live = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static int fixedSteps;

        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameStep = 1f / 60f;

        /// <summary>Exceptions thrown by the game's messages, coroutines and invokes (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f) RunFrame();
        }

        public static void RunFrame()
        {
            Time.BeginFrame(FrameStep);
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                Broadcast("FixedUpdate");
                fixedSteps++;
                ResumeCoroutines(co => co.waitingOn is WaitForFixedUpdate && co.resumeTime < fixedSteps);
                Time.EndFixedStep();
            }
            Broadcast("Update");
            ResumeCoroutines(IsReadyAfterUpdate);
            RunInvocations();
            Broadcast("LateUpdate");
            ResumeCoroutines(co => co.waitingOn is WaitForEndOfFrame);
            foreach (var pending in pendingDestroy.ToArray())
                if (pending.Value <= Time.time) { pendingDestroy.Remove(pending); DestroyNow(pending.Key); }
            Input.EndFrame();
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Destroys every object (those kept across loads too) and clears time, schedules and a quit request.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            sceneObjects.Clear(); behaviours.Clear(); awoken.Clear(); live.Clear(); started.Clear();
            coroutines.Clear(); invocations.Clear(); pendingDestroy.Clear(); Exceptions.Clear();
            fixedSteps = 0;
            Application.QuitRequested = false;
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.Where(go => !go.destroyed).ToArray(); }

        internal static void Register(GameObject go)
        {
            go.isAsset = false;
            sceneObjects.Add(go);
            foreach (Component c in go.components) if (c is MonoBehaviour mb) behaviours.Add(mb);
            foreach (Transform child in go.transform.children) Register(child.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (awoken.Add(mb)) Send(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed && live.Add(mb)) Send(mb, "OnEnable");
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (live.Remove(mb)) Send(mb, "OnDisable");
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
                foreach (GameObject go in Tree(child.gameObject)) yield return go;
        }

        internal static void Activate(GameObject root)
        {
            if (root.isAsset) Register(root);
            foreach (GameObject go in Tree(root).ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Wake(mb);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Sleep(mb);
                        StopCoroutines(mb, co => true);
                    }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset || !awoken.Contains(mb)) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.destroyed = true;
            sceneObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (awoken.Remove(mb)) Send(mb, "OnDestroy");
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
                behaviours.Remove(mb);
                started.Remove(mb);
            }
            c.destroyed = true;
        }

        static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour[] waiting = behaviours.Where(mb => live.Contains(mb) && !started.Contains(mb)).ToArray();
                if (waiting.Length == 0) return;
                foreach (MonoBehaviour mb in waiting)
                    if (live.Contains(mb) && started.Add(mb)) Send(mb, "Start");
            }
        }

        static void Broadcast(string message)
        {
            // Behaviours receive each message in the order they were registered. No script
            // execution order, such as a DefaultExecutionOrder attribute, is applied, unlike
            // Unity.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (live.Contains(mb) && started.Contains(mb)) Send(mb, message);
        }

        static MethodInfo FindMethod(Type type, string name, int maxParameters)
        {
            string key = type.FullName + ":" + name + ":" + maxParameters;
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= maxParameters)
                    .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
            methodCache[key] = found;
            return found;
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        static object Call(MonoBehaviour mb, MethodInfo method, object argument)
        {
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (Exception e) { Report(e); return null; }
        }

        // Sends a Unity message: a method returning IEnumerator runs as a coroutine, as Unity's Start may.
        static bool Send(MonoBehaviour mb, string message, object argument = null, int maxParameters = 0)
        {
            MethodInfo method = FindMethod(mb.GetType(), message, maxParameters);
            if (method == null) return false;
            // This holds for every message here, Update and LateUpdate included, whereas Unity
            // refuses to run those as coroutines.
            if (Call(mb, method, argument) is IEnumerator routine) StartCoroutine(mb, routine, null);
            return true;
        }

        internal static bool SendMessage(MonoBehaviour mb, string message, object argument)
        {
            return Send(mb, message, argument, 1);
        }

        internal static object InvokeByName(MonoBehaviour mb, string methodName, object argument)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName, 1);
            if (method != null) return Call(mb, method, argument);
            Debug.LogError("Method " + methodName + " not found on " + mb.GetType().Name);
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && match(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static bool IsReadyAfterUpdate(Coroutine co)
        {
            object w = co.waitingOn;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            if (co.resumeFrame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeTime - 1e-5f;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.done;
            return true;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
                if (ready(co)) Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); more = false; co.stack.Clear(); }
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = yielded;
                co.resumeFrame = Time.frameCount;
                co.resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.seconds
                    : yielded is WaitForFixedUpdate ? fixedSteps : 0f;
                return;
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvocations()
        {
            foreach (Invocation inv in invocations.OrderBy(i => i.time).ToArray())
            {
                if (inv.time > Time.time + 1e-5f || !invocations.Contains(inv)) continue;
                // A repeat rate of zero or less makes this a one-shot call, whereas Unity's
                // InvokeRepeating rejects a rate that is not above a small positive minimum.
                if (inv.repeat > 0f) inv.time += inv.repeat; else invocations.Remove(inv);
                // InvokeByName allows one parameter, so an invoke here can call a one-parameter
                // method with null as its argument, unlike Unity's Invoke, which calls only
                // parameterless methods.
                if (!inv.owner.destroyed) InvokeByName(inv.owner, inv.method, null);
            }
        }
    }
}
