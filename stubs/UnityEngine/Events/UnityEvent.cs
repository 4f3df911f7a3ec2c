// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): runtime listeners plus
// persistent (serialized) listeners that name a method on a target object and are called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Which argument a persistent call passes to its method.</summary>
    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    /// <summary>One serialized listener: a target, a method name and an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object m_Target;
        [SerializeField] private string m_MethodName;
        [SerializeField] private PersistentListenerMode m_Mode;
        [SerializeField] private Object m_ObjectArgument;
        [SerializeField] private int m_IntArgument;
        [SerializeField] private float m_FloatArgument;
        [SerializeField] private string m_StringArgument;
        [SerializeField] private bool m_BoolArgument;

        public PersistentCall() { }

        internal PersistentCall(Object target, string methodName, PersistentListenerMode mode)
        {
            m_Target = target;
            m_MethodName = methodName;
            m_Mode = mode;
        }

        public Object target => m_Target;
        public string methodName => m_MethodName;
        public PersistentListenerMode mode => m_Mode;

        internal void SetArgument(object value)
        {
            switch (value)
            {
                case Object o: m_ObjectArgument = o; break;
                case int i: m_IntArgument = i; break;
                case float f: m_FloatArgument = f; break;
                case string s: m_StringArgument = s; break;
                case bool b: m_BoolArgument = b; break;
            }
        }

        private static readonly Dictionary<(Type, string, string), MethodInfo> methodCache = new Dictionary<(Type, string, string), MethodInfo>();

        private static MethodInfo FindMethod(Type type, string name, Type[] parameterTypes)
        {
            var key = (type, name, string.Join(",", Array.ConvertAll(parameterTypes, t => t.FullName)));
            lock (methodCache)
            {
                if (methodCache.TryGetValue(key, out var cached)) return cached;
            }
            MethodInfo found = null;
            // Only instance methods are searched here; Unity's lookup for persistent calls also
            // finds static methods on the target's type.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length != parameterTypes.Length) continue;
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                        ok = ps[i].ParameterType.IsAssignableFrom(parameterTypes[i]);
                    if (ok) { found = m; break; }
                }
            }
            lock (methodCache) methodCache[key] = found;
            return found;
        }

        /// <summary>Calls the method on the target; does nothing when the target is gone or has no such method.</summary>
        internal void Invoke(Type[] eventArgTypes, object[] eventArgs)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            var type = m_Target.GetType();
            MethodInfo method;
            object[] args;
            switch (m_Mode)
            {
                case PersistentListenerMode.EventDefined:
                    method = FindMethod(type, m_MethodName, eventArgTypes);
                    args = eventArgs;
                    // Unlike Unity, where an event-defined listener needs a method taking the
                    // event's arguments, this stub falls back to a parameterless method of the
                    // same name when none matches.
                    if (method == null && eventArgTypes.Length > 0)
                    {
                        method = FindMethod(type, m_MethodName, Type.EmptyTypes);
                        args = Array.Empty<object>();
                    }
                    break;
                case PersistentListenerMode.Void:
                    method = FindMethod(type, m_MethodName, Type.EmptyTypes);
                    args = Array.Empty<object>();
                    break;
                case PersistentListenerMode.Object:
                    method = FindMethod(type, m_MethodName, new[] { m_ObjectArgument == null ? typeof(Object) : m_ObjectArgument.GetType() });
                    args = new object[] { m_ObjectArgument == null ? null : m_ObjectArgument };
                    break;
                case PersistentListenerMode.Int:
                    method = FindMethod(type, m_MethodName, new[] { typeof(int) });
                    args = new object[] { m_IntArgument };
                    break;
                case PersistentListenerMode.Float:
                    method = FindMethod(type, m_MethodName, new[] { typeof(float) });
                    args = new object[] { m_FloatArgument };
                    break;
                case PersistentListenerMode.String:
                    method = FindMethod(type, m_MethodName, new[] { typeof(string) });
                    args = new object[] { m_StringArgument };
                    break;
                default:
                    method = FindMethod(type, m_MethodName, new[] { typeof(bool) });
                    args = new object[] { m_BoolArgument };
                    break;
            }
            if (method == null)
            {
                Debug.LogWarning("UnityEvent: no method " + type.Name + "." + m_MethodName + " for a persistent listener.");
                return;
            }
            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    /// <summary>What UnityEvent and UnityEvent&lt;T0&gt; share: the persistent calls and their invocation.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        private List<PersistentCall> Calls => m_PersistentCalls ??= new List<PersistentCall>();

        public int GetPersistentEventCount() => Calls.Count;
        public Object GetPersistentTarget(int index) => Calls[index].target;
        public string GetPersistentMethodName(int index) => Calls[index].methodName;

        /// <summary>
        /// Adds a serialized listener (as Unity's scene data would hold): calls <paramref name="methodName"/>
        /// (public or not) on the target with the event's arguments, or with none if the method takes none.
        /// Survives Instantiate; a target inside the cloned hierarchy becomes its clone.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            Calls.Add(new PersistentCall(target, methodName, PersistentListenerMode.EventDefined));
        }

        /// <summary>Adds a serialized listener that calls a parameterless method.</summary>
        public void AddVoidPersistentListener(Object target, string methodName)
        {
            Calls.Add(new PersistentCall(target, methodName, PersistentListenerMode.Void));
        }

        /// <summary>Adds a serialized listener with a fixed argument (Object, int, float, string or bool).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            PersistentListenerMode mode = argument switch
            {
                int _ => PersistentListenerMode.Int,
                float _ => PersistentListenerMode.Float,
                string _ => PersistentListenerMode.String,
                bool _ => PersistentListenerMode.Bool,
                Object _ => PersistentListenerMode.Object,
                null => PersistentListenerMode.Object,
                _ => throw new ArgumentException("Persistent listener arguments are Object, int, float, string or bool."),
            };
            var call = new PersistentCall(target, methodName, mode);
            call.SetArgument(argument);
            Calls.Add(call);
        }

        public void RemovePersistentListener(int index) => Calls.RemoveAt(index);

        protected void InvokePersistent(Type[] argTypes, object[] args)
        {
            if (m_PersistentCalls == null || m_PersistentCalls.Count == 0) return;
            foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(argTypes, args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        // Runtime listeners are not serialized: clones start without them, as in Unity.
        [NonSerialized] private List<UnityAction> runtime;

        public UnityEvent() { }

        private List<UnityAction> Runtime => runtime ??= new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) Runtime.Add(call); }
        public void RemoveListener(UnityAction call) { Runtime.Remove(call); }
        public void RemoveAllListeners() { Runtime.Clear(); }

        public void Invoke()
        {
            InvokePersistent(Type.EmptyTypes, Array.Empty<object>());
            var list = Runtime;
            if (list.Count == 0) return;
            foreach (var call in list.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> runtime;

        public UnityEvent() { }

        private List<UnityAction<T0>> Runtime => runtime ??= new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { if (call != null) Runtime.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Runtime.Remove(call); }
        public void RemoveAllListeners() { Runtime.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new[] { typeof(T0) }, new object[] { arg0 });
            var list = Runtime;
            if (list.Count == 0) return;
            foreach (var call in list.ToArray()) call(arg0);
        }
    }
}
