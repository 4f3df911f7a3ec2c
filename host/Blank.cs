using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Art is a blank placeholder: fills every still-null serialized reference of the game's components in a
    /// hierarchy with a blank child object or a blank asset of the field's type, so that scene builders set by hand
    /// only what carries meaning.
    /// </summary>
    public static class Blank
    {
        private static readonly Assembly GameAssembly = typeof(Pelsara.Galaga.StateMachine.Game.GameStateMachine).Assembly;

        public static void Fill(GameObject root)
        {
            foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == GameAssembly))
            {
                for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsInitOnly && typeof(Object).IsAssignableFrom(field.FieldType)
                            && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                            && (Object)field.GetValue(component) == null)
                        {
                            field.SetValue(component, Make(field.FieldType, component.transform, field.Name));
                        }
                    }
                }

                Serializables(component);
            }
        }

        /// <summary>
        /// Unity's serializer never leaves a serialized array, list or [Serializable] class field null: it makes an
        /// empty one. Does the same for an object and the serializable objects it holds.
        /// </summary>
        public static void Serializables(object target, int depth = 0)
        {
            for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || typeof(Object).IsAssignableFrom(fieldType) || depth > 5)
                    {
                        continue;
                    }

                    object value = field.GetValue(target);
                    if (value == null && fieldType.IsArray)
                    {
                        field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (value == null && fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                    {
                        field.SetValue(target, Activator.CreateInstance(fieldType));
                    }
                    else if (fieldType.IsClass && fieldType != typeof(string) && fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsAbstract)
                    {
                        value = value ?? Activator.CreateInstance(fieldType, true);
                        field.SetValue(target, value);
                        Serializables(value, depth + 1);
                    }
                }
            }
        }

        /// <summary>Makes a built object a prefab: its blanks filled, then kept out of the scene (only clones live).</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            Fill(prefab);
            StandIn.Engine.MarkPrefab(prefab);
            return prefab;
        }

        /// <summary>A blank object of the given type: a child for components, an empty asset otherwise.</summary>
        public static Object Make(Type type, Transform parent, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(name);
                child.transform.SetParent(parent, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }

                Type concrete = type == typeof(Collider) ? typeof(SphereCollider)
                    : type == typeof(Renderer) ? typeof(MeshRenderer)
                    : type == typeof(Graphic) ? typeof(Image)
                    : type;
                return concrete.IsAbstract ? null : child.GetComponent(concrete) ?? child.AddComponent(concrete);
            }

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject blank = type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
                // A sound is a silent clip of a length.
                return blank is Pelsara.Framework.Audio.AudioContext sound
                    ? Wire.Set(sound, "clips", new[] { (AudioClip)Make(typeof(AudioClip), parent, name) }) : blank;
            }

            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            if (asset is AudioClip clip)
            {
                clip.length = 1f;
            }

            return asset;
        }
    }
}
