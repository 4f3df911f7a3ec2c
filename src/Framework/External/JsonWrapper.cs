using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Pelsara.Framework.External
{
    /// <summary>
    /// JSON for save data on Json.NET, with Unity's choice of members: public fields and
    /// [SerializeField] private fields (base classes' included), never properties, [NonSerialized]
    /// or readonly fields. Unlike Unity's JsonUtility it handles dictionaries (enum and int keys),
    /// TimeSpan, and classes without a parameterless constructor (created without running one).
    /// Collections a constructor pre-fills are replaced by the stored ones, not appended to.
    /// </summary>
    public static class JsonWrapper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        /// <summary>
        /// Reads the JSON into obj. A null obj is created; an existing one is overwritten field by
        /// field, or replaced by a new object when overwrite is false (C# cannot tell this overload
        /// from the out one by ref and out alone). Returns false, leaving obj as it was, when the
        /// JSON is empty, "null" or invalid.
        /// </summary>
        public static bool FromJson<T>(string json, ref T obj, bool overwrite = true)
        {
            if (obj == null || !overwrite || typeof(T).IsValueType)
            {
                T created;
                if (!FromJson(json, out created))
                {
                    return false;
                }

                obj = created;
                return true;
            }

            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            try
            {
                JsonConvert.PopulateObject(json, obj, Settings);
                return true;
            }
            catch (JsonException exception)
            {
                Debug.LogWarning("JsonWrapper: " + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates a T from the JSON. Returns false, with obj at its default, when the JSON is
        /// empty, "null" or invalid.
        /// </summary>
        public static bool FromJson<T>(string json, out T obj)
        {
            obj = default(T);
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            try
            {
                obj = JsonConvert.DeserializeObject<T>(json, Settings);
                return obj != null;
            }
            catch (JsonException exception)
            {
                Debug.LogWarning("JsonWrapper: " + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Serializes the fields Unity would and creates objects that have no parameterless
        /// constructor without calling a constructor.
        /// </summary>
        private class UnityFieldsContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && !objectType.IsAbstract && contract.DefaultCreator == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }

                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
                {
                    IEnumerable<FieldInfo> fields = current
                        .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)));

                    foreach (FieldInfo field in fields)
                    {
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        properties.Add(property);
                    }
                }

                return properties;
            }
        }
    }
}
