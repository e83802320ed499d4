// Part of the Unity engine stand-in: UnityEngine.JsonUtility, handed to Newtonsoft.Json with a
// contract resolver that follows Unity's serializer rules (fields only: public ones and those
// marked [SerializeField]; only types Unity can serialize; arrays and List<T> one level deep).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = UnityFieldContractResolver.Instance,
            // Collections and objects read from JSON replace the initial ones (not appended to).
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            // A JSON null, like a missing member, leaves the field as it was.
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });

        public static T FromJson<T>(string json)
        {
            object value = FromJson(json, typeof(T));
            return value == null ? default(T) : (T)value;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (!UnityFieldContractResolver.IsComposite(type))
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    object value = Serializer.Deserialize(reader, type);
                    if (value == null && type.IsValueType) value = Activator.CreateInstance(type);
                    return value;
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        /// <summary>The object's serialized fields as JSON; pretty printing indents by four spaces.
        /// Null gives "", a value that is not an object "{}".</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            if (!UnityFieldContractResolver.IsComposite(obj.GetType())) return "{}";
            UnityFieldContractResolver.ResetDepth();
            using (var text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                using (var writer = new JsonTextWriter(text))
                {
                    writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                    writer.Indentation = 4;
                    writer.IndentChar = ' ';
                    Serializer.Serialize(writer, obj);
                }
                return text.ToString();
            }
        }
    }

    /// <summary>
    /// Unity's serializer rules for Newtonsoft.Json: an object's members are its instance fields
    /// (base class first) that are public or [SerializeField], not [NonSerialized], not readonly
    /// or const, of a type Unity serializes: primitive, enum, string, Unity object (written as
    /// {"instanceID":n}), a [Serializable] class or struct of the game's own (or a UnityEngine
    /// struct such as Vector3), or a one-level array or List&lt;T&gt; of those. Dictionaries,
    /// System types such as DateTime or Random, delegates, interfaces, abstract classes and
    /// properties are left out. When writing, null strings are written as "", null arrays and
    /// lists as [] and null nested objects as default instances (up to Unity's depth of 10).
    /// </summary>
    internal sealed class UnityFieldContractResolver : DefaultContractResolver
    {
        internal static readonly UnityFieldContractResolver Instance = new UnityFieldContractResolver();

        private const int MaxDepth = 10;

        // Nesting of the objects being written (kept by the contracts' serialize callbacks), so
        // null nested objects are only filled in up to MaxDepth.
        [ThreadStatic] private static int depth;

        private UnityFieldContractResolver()
        {
            IgnoreSerializableAttribute = true;
            IgnoreSerializableInterface = true;
            IgnoreIsSpecifiedMembers = true;
            IgnoreShouldSerializeMembers = true;
        }

        internal static void ResetDepth()
        {
            depth = 0;
        }

        /// <summary>A type written as a JSON object of its fields (not a primitive, string, enum,
        /// array or collection).</summary>
        internal static bool IsComposite(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsArray || type.IsPointer || type == typeof(string) || type == typeof(decimal)) return false;
            if (typeof(System.Collections.IEnumerable).IsAssignableFrom(type)) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsInterface || type.IsAbstract || type.ContainsGenericParameters) return false;
            if (Nullable.GetUnderlyingType(type) != null) return false;
            return true;
        }

        private static bool IsUnityObject(Type type)
        {
            return typeof(Object).IsAssignableFrom(type);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsSystemType(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal) || ns == "Microsoft" || ns.StartsWith("Microsoft.", StringComparison.Ordinal)
                || type.Assembly == typeof(object).Assembly;
        }

        private static bool IsEngineType(Type type)
        {
            string ns = type.Namespace ?? string.Empty;
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal);
        }

        /// <summary>Whether Unity serializes a field of this type.</summary>
        internal static bool IsSerializableFieldType(Type type, bool allowCollection = true)
        {
            if (type.IsPointer || type.IsByRef || type.ContainsGenericParameters) return false;
            if (type == typeof(IntPtr) || type == typeof(UIntPtr)) return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (IsUnityObject(type)) return true;
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableFieldType(type.GetElementType(), false);
            }
            if (IsList(type))
            {
                return allowCollection && IsSerializableFieldType(type.GetGenericArguments()[0], false);
            }
            if (IsSystemType(type)) return false;
            if (!IsComposite(type)) return false;
            if (type.IsDefined(typeof(SerializableAttribute), false)) return true;
            // The engine's own value types (Vector3, Color, Quaternion ...) are serializable.
            return type.IsValueType && IsEngineType(type);
        }

        /// <summary>The fields Unity serializes, base class first; a field hiding a base field of the
        /// same name replaces it.</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                // Unity objects contribute only the script's own fields, not the engine's.
                if (IsUnityObject(t) && IsEngineType(t)) break;
                chain.Add(t);
            }
            chain.Reverse();
            var fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(flags).OrderBy(f => f.MetadataToken))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableFieldType(field.FieldType)) continue;
                    fields.RemoveAll(f => f.Name == field.Name);
                    fields.Add(field);
                }
            }
            return fields;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return SerializedFields(objectType).Cast<MemberInfo>().ToList();
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            if (IsComposite(objectType))
            {
                return CreateObjectContract(objectType);
            }
            return base.CreateContract(objectType);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            contract.MemberSerialization = MemberSerialization.Fields;
            contract.ItemRequired = Required.Default;
            contract.ExtensionDataGetter = null;
            contract.ExtensionDataSetter = null;
            // Unity builds an object without calling a constructor that takes arguments.
            contract.OverrideCreator = null;
            contract.CreatorParameters.Clear();
            if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            contract.OnSerializingCallbacks.Add((o, c) => depth++);
            contract.OnSerializedCallbacks.Add((o, c) => depth--);
            return contract;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            var field = (FieldInfo)member;
            property.PropertyName = field.Name;
            property.UnderlyingName = field.Name;
            property.Ignored = false;
            property.Readable = true;
            property.Writable = true;
            property.Required = Required.Default;
            property.ShouldSerialize = null;
            property.ShouldDeserialize = null;
            property.GetIsSpecified = null;
            property.SetIsSpecified = null;
            property.DefaultValueHandling = DefaultValueHandling.Include;
            property.TypeNameHandling = TypeNameHandling.None;
            property.IsReference = false;
            property.ValueProvider = new FieldProvider(field);
            Type type = field.FieldType;
            if (IsUnityObject(type))
            {
                property.Converter = UnityObjectReferenceConverter.Instance;
                property.NullValueHandling = NullValueHandling.Include;
            }
            else if (type.IsArray && IsUnityObject(type.GetElementType()) || IsList(type) && IsUnityObject(type.GetGenericArguments()[0]))
            {
                property.Converter = UnityObjectReferenceConverter.Instance;
            }
            else
            {
                property.Converter = null;
                property.ItemConverter = null;
            }
            return property;
        }

        /// <summary>Reads and writes the field through reflection; when writing, stands in Unity's
        /// non-null values for null strings, arrays, lists and nested objects.</summary>
        private sealed class FieldProvider : IValueProvider
        {
            private readonly FieldInfo field;

            internal FieldProvider(FieldInfo field)
            {
                this.field = field;
            }

            public object GetValue(object target)
            {
                object value = field.GetValue(target);
                if (value != null) return value;
                Type type = field.FieldType;
                if (type == typeof(string)) return string.Empty;
                if (IsUnityObject(type)) return UnityObjectReferenceConverter.NoObject;
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type)) return Activator.CreateInstance(type);
                if (depth < MaxDepth)
                {
                    ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
                }
                return null;
            }

            public void SetValue(object target, object value)
            {
                field.SetValue(target, value);
            }
        }
    }

    /// <summary>A Unity object field is written as {"instanceID":n} (0 for none), an array or list
    /// of them as an array of those. Reading keeps the field's current value: there is no instance
    /// table to look the ids up in.</summary>
    internal sealed class UnityObjectReferenceConverter : JsonConverter
    {
        internal static readonly UnityObjectReferenceConverter Instance = new UnityObjectReferenceConverter();

        /// <summary>Stands in for a null Unity object field while writing (Newtonsoft writes a
        /// plain null without asking the converter).</summary>
        internal static readonly object NoObject = new object();

        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is System.Collections.IList list)
            {
                writer.WriteStartArray();
                foreach (object item in list) WriteReference(writer, item as Object);
                writer.WriteEndArray();
                return;
            }
            WriteReference(writer, value as Object);
        }

        private static void WriteReference(JsonWriter writer, Object obj)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("instanceID");
            writer.WriteValue(obj != null ? obj.GetInstanceID() : 0);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            reader.Skip();
            return ReferenceEquals(existingValue, NoObject) ? null : existingValue;
        }
    }
}
