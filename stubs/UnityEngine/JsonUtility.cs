// Stand-in for Unity's JsonUtility, handing on to Newtonsoft.Json with Unity's rules: public and
// [SerializeField] fields only, no properties; a nested class is read and written only when it
// is [Serializable]; the top level must be an object; a value of the wrong type is skipped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                Serialization.SerializedFields(objectType).Where(f => Supported(f.FieldType)).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                // Unity writes a null string as "".
                if (p.PropertyType == typeof(string)) p.ValueProvider = new EmptyStringProvider(p.ValueProvider);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                // Unity needs no parameterless constructor: without one, the object is made without a constructor run.
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? () => Activator.CreateInstance(objectType, true) : () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }

            sealed class EmptyStringProvider : IValueProvider
            {
                readonly IValueProvider inner;
                public EmptyStringProvider(IValueProvider inner) { this.inner = inner; }
                public object GetValue(object target) => inner.GetValue(target) ?? "";
                public void SetValue(object target, object value) => inner.SetValue(target, value);
            }

            internal static bool Supported(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
                // A field whose type derives from Object is left out of both reading and writing
                // in this stub, unlike Unity's JsonUtility, which writes such a reference as an
                // object holding its instanceID.
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType()) && !t.GetElementType().IsArray;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var e = t.GetGenericArguments()[0];
                    return Supported(e) && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && !e.IsArray;
                }
                if (t.IsGenericType) return false;
                if (t.Assembly == typeof(Vector2).Assembly && t.IsValueType) return true;
                return (t.IsClass || t.IsValueType) && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Error = (s, e) => e.ErrorContext.Handled = true,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new FloatConverter() },
        };

        sealed class FloatConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(float) || t == typeof(double);
            public override bool CanRead => false;
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) => throw new NotSupportedException();
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                // Unity writes whole floats without a decimal point.
                if (value is float f) w.WriteRawValue(f.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                else w.WriteRawValue(((double)value).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        static JObject Parse(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JToken token;
            try { token = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (token is JObject o) return o;
            throw new ArgumentException("JSON must represent an object type.");
        }

        /// <summary>Unity's serializer leaves no serialized class, list or array null: a missing one
        /// comes back as a default instance or an empty list. A missing string keeps its default.</summary>
        static void FillDefaults(object obj, int depth)
        {
            if (obj == null || depth > 7) return;
            foreach (var f in Serialization.SerializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (!UnityContractResolver.Supported(t) || t.IsValueType) continue;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (v is System.Collections.IList list)
                {
                    foreach (var item in list)
                        if (item != null && !(item is string) && !item.GetType().IsPrimitive) FillDefaults(item, depth + 1);
                }
                else if (!(v is string)) FillDefaults(v, depth + 1);
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            JObject o = Parse(json);
            if (o == null) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object result = o.ToObject(type, JsonSerializer.Create(settings));
            FillDefaults(result, 0);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JObject o = Parse(json);
            if (o == null || objectToOverwrite == null) return;
            using var reader = o.CreateReader();
            JsonSerializer.Create(settings).Populate(reader, objectToOverwrite);
            FillDefaults(objectToOverwrite, 0);
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
    }
}
