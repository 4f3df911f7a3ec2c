using System.IO;
using System.Reflection;

namespace Host
{
    /// <summary>Sets serialized fields by name, as the Unity editor did when the scenes were made.</summary>
    public static class Wire
    {
        public static T Set<T>(T target, string field, object value)
        {
            FieldInfo info = Assets.FindField(target.GetType(), field) ?? throw new InvalidDataException(target.GetType().Name + " has no serialized field " + field);
            info.SetValue(target, value);
            return target;
        }
    }
}
