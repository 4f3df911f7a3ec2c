// Stand-in for Unity's UnityEngine.ScriptableObject (the engine is not on these machines).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            StandIn.Runtime.Send(instance, "Awake");
            StandIn.Runtime.Send(instance, "OnEnable");
            return instance;
        }
    }
}
