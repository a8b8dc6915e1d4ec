// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime listeners and persistent calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A call configured in data: a method by name on the target, or on a component of the target's game object.
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
            public object argument;
        }

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> runtimeCalls;

        List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        List<Delegate> Runtime { get { return runtimeCalls ?? (runtimeCalls = new List<Delegate>()); } }

        // Host hook, not a Unity member: the prefab loader wires a call configured in data (Unity's persistent listener).
        public void AddPersistentCall(Object target, string methodName, object argument = null)
        {
            Persistent.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        // Only the listeners added from code; persistent calls stay, as in Unity.
        public void RemoveAllListeners() { Runtime.Clear(); }

        protected void AddCall(Delegate call) { Runtime.Add(call); }

        protected void RemoveCall(Delegate call) { Runtime.RemoveAll(d => d.Equals(call)); }

        // Persistent calls first, then the runtime listeners, each over a copy so listeners may change the lists.
        protected void InvokeAll(object[] args, Action<Delegate> invokeRuntime)
        {
            foreach (PersistentCall call in Persistent.ToArray()) InvokePersistent(call, args);
            foreach (Delegate d in Runtime.ToArray()) invokeRuntime(d);
        }

        static void InvokePersistent(PersistentCall call, object[] args)
        {
            if (call.target == null || string.IsNullOrEmpty(call.methodName)) return;
            if (TryInvoke(call.target, call, args)) return;
            GameObject go = call.target as GameObject ?? (call.target as Component)?.gameObject;
            if (go == null) return;
            foreach (Component c in go.GetComponents<Component>())
                if (!ReferenceEquals(c, call.target) && TryInvoke(c, call, args)) return;
            Debug.LogWarning("UnityEvent: no method " + call.methodName + " on " + call.target.name);
        }

        // Picks the overload: the configured argument if there is one, else the event's own arguments, else none.
        static bool TryInvoke(object target, PersistentCall call, object[] args)
        {
            MethodInfo withArgs = null, oneParam = null, noParam = null;
            object converted = null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != call.methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) noParam = noParam ?? m;
                else if (ps.Length == 1 && call.argument != null && oneParam == null && TryConvert(call.argument, ps[0].ParameterType, out converted)) oneParam = m;
                else if (ps.Length == args.Length && withArgs == null && Fits(ps, args)) withArgs = m;
                else if (ps.Length == 1 && call.argument == null && oneParam == null) oneParam = m;
            }
            if (call.argument != null && oneParam != null) oneParam.Invoke(target, new[] { converted });
            else if (withArgs != null) withArgs.Invoke(target, args);
            else if (noParam != null) noParam.Invoke(target, null);
            else if (oneParam != null) oneParam.Invoke(target, new[] { DefaultArgument(oneParam.GetParameters()[0].ParameterType) });
            else return false;
            return true;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
                if (args[i] != null ? !ps[i].ParameterType.IsInstanceOfType(args[i]) : ps[i].ParameterType.IsValueType) return false;
            return true;
        }

        // A call without a configured value passes Unity's serialized default: "" for text, else the type's default.
        static object DefaultArgument(Type t)
        {
            if (t == typeof(string)) return "";
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            if (type.IsInstanceOfType(value)) { result = value; return true; }
            try
            {
                if (type.IsEnum)
                    result = value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                else
                    return false;
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return false;
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(new object[0], d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0)); }
    }
}
