// Part of the Unity engine stand-in: UnityEngine.JsonUtility, handed to Newtonsoft.Json over the
// fields Unity's serializer takes (Serialization.Fields). Members missing from the JSON keep their
// defaults; null strings are written as "".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        /// <summary>
        /// Any T is passed to Newtonsoft, so a top-level JSON array or plain value deserializes
        /// here; Unity's FromJson accepts only JSON that represents an object.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true; // [SerializeField] private fields too
                if (property.PropertyType == typeof(string)) property.ValueProvider = new EmptyForNull(property.ValueProvider);
                return property;
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider field;
            public EmptyForNull(IValueProvider field) { this.field = field; }
            public object GetValue(object target) { return field.GetValue(target) ?? string.Empty; }
            public void SetValue(object target, object value) { field.SetValue(target, value); }
        }
    }
}
