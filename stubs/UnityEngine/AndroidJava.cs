// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Java VM, so each object records the calls
// made to it (Calls, and all objects' calls in AndroidJavaObject.AllCalls). Generic returns give default(T), or a new
// recording AndroidJavaObject when T is AndroidJavaObject; fields set with Set/SetStatic are read back by Get/GetStatic.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Not Unity's: one recorded call. Kind is "new" (object made), "class" (class made), "Call", "CallStatic", "Get", "Set", "GetStatic", "SetStatic" or "Dispose".
    public sealed class AndroidJavaCall
    {
        public AndroidJavaCall(string className, string kind, string member, object[] args)
        {
            ClassName = className;
            Kind = kind;
            Member = member;
            Args = args ?? new object[0];
        }

        public string ClassName { get; }
        public string Kind { get; }
        public string Member { get; }
        public object[] Args { get; }

        public override string ToString()
        {
            return ClassName + " " + Kind + " " + Member + "(" + string.Join(", ", Args.Select(a => a == null ? "null" : a.ToString())) + ")";
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        private static readonly List<AndroidJavaCall> allCalls = new List<AndroidJavaCall>();
        private static readonly Dictionary<string, object> staticFields = new Dictionary<string, object>();
        private readonly List<AndroidJavaCall> calls = new List<AndroidJavaCall>();
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        static AndroidJavaObject()
        {
            StandIn.Engine.Resetting += () =>
            {
                lock (allCalls) { allCalls.Clear(); staticFields.Clear(); }
            };
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            Record(GetType() == typeof(AndroidJavaClass) ? "class" : "new", className, args);
        }

        // Not Unity's: the Java class name this object stands for.
        public string ClassName { get; }

        // Not Unity's: the calls made to this object, oldest first.
        public IReadOnlyList<AndroidJavaCall> Calls { get { lock (allCalls) { return calls.ToArray(); } } }

        // Not Unity's: the calls made to every object since the last StandIn.Engine.Reset, oldest first.
        public static IReadOnlyList<AndroidJavaCall> AllCalls { get { lock (allCalls) { return allCalls.ToArray(); } } }

        public void Call(string methodName, params object[] args) { Record("Call", methodName, args); }

        public T Call<T>(string methodName, params object[] args)
        {
            Record("Call", methodName, args);
            return Result<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args) { Record("CallStatic", methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record("CallStatic", methodName, args);
            return Result<T>(methodName);
        }

        public T Get<T>(string fieldName)
        {
            Record("Get", fieldName, null);
            lock (allCalls)
            {
                object value;
                if (fields.TryGetValue(fieldName, out value) && value is T)
                {
                    return (T)value;
                }
            }
            return Result<T>(fieldName);
        }

        public void Set<T>(string fieldName, T value)
        {
            Record("Set", fieldName, new object[] { value });
            lock (allCalls) { fields[fieldName] = value; }
        }

        public T GetStatic<T>(string fieldName)
        {
            Record("GetStatic", fieldName, null);
            lock (allCalls)
            {
                object value;
                if (staticFields.TryGetValue(ClassName + "." + fieldName, out value) && value is T)
                {
                    return (T)value;
                }
            }
            return Result<T>(fieldName);
        }

        public void SetStatic<T>(string fieldName, T value)
        {
            Record("SetStatic", fieldName, new object[] { value });
            lock (allCalls) { staticFields[ClassName + "." + fieldName] = value; }
        }

        public void Dispose() { Record("Dispose", string.Empty, null); }

        private void Record(string kind, string member, object[] args)
        {
            var call = new AndroidJavaCall(ClassName, kind, member, args);
            lock (allCalls)
            {
                calls.Add(call);
                allCalls.Add(call);
            }
        }

        private static T Result<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject("(returned by " + member + ")");
            }
            if (typeof(T) == typeof(AndroidJavaClass))
            {
                return (T)(object)new AndroidJavaClass("(returned by " + member + ")");
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
