// Stand-in for WyrmTale's JSON class: a set of named values (strings, numbers, bools, nested JSON,
// arrays) with `serialized` reading and writing it as JSON text (through Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace WyrmTale
{
    public class JSON
    {
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>The value stored under key (the same object that was set), or null.</summary>
        public object this[string key]
        {
            get => fields.TryGetValue(key, out var value) ? value : null;
            set => fields[key] = value;
        }

        /// <summary>The JSON text of all fields; setting it replaces the fields with the parsed text.</summary>
        public string serialized
        {
            get
            {
                var sb = new StringBuilder();
                using (var writer = new JsonTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)) { Formatting = Formatting.None })
                {
                    Write(writer, this);
                }
                return sb.ToString();
            }
            set
            {
                fields.Clear();
                if (string.IsNullOrWhiteSpace(value)) return;
                using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        ReadFields(reader, this);
                }
            }
        }

        /// <summary>The value under key as text; null when absent or null.</summary>
        public string ToString(string key)
        {
            object value = this[key];
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The value under key as a bool (a bool, or text such as "true"); false otherwise.</summary>
        public bool ToBoolean(string key)
        {
            switch (this[key])
            {
                case bool b: return b;
                case string s: return bool.TryParse(s, out bool parsed) && parsed;
                case null: return false;
                case IConvertible c: return Convert.ToDouble(c, CultureInfo.InvariantCulture) != 0;
                default: return false;
            }
        }

        /// <summary>The array under key with each item as T; an empty array when absent.</summary>
        public T[] ToArray<T>(string key)
        {
            if (!(this[key] is IEnumerable items) || this[key] is string) return new T[0];
            var result = new List<T>();
            foreach (object item in items) result.Add((T)item);
            return result.ToArray();
        }

        // ---- text -------------------------------------------------------------------------------
        static void ReadFields(JsonReader reader, JSON into)
        {
            while (reader.Read() && reader.TokenType != JsonToken.EndObject)
            {
                if (reader.TokenType == JsonToken.Comment) continue;
                string key = (string)reader.Value;
                reader.Read();
                into.fields[key] = ReadValue(reader);
            }
        }

        static object ReadValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var obj = new JSON();
                    ReadFields(reader, obj);
                    return obj;
                case JsonToken.StartArray:
                    var items = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        items.Add(ReadValue(reader));
                    }
                    return ItemArray(items);
                case JsonToken.Integer:
                    return Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                case JsonToken.Boolean:
                    return reader.Value;
                default:
                    return null;
            }
        }

        // An array of objects reads back as JSON[], as it was written; any other array as object[].
        static object ItemArray(List<object> items)
        {
            if (items.Count > 0 && items.TrueForAll(i => i is JSON))
                return items.ConvertAll(i => (JSON)i).ToArray();
            return items.ToArray();
        }

        static void Write(JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case JSON json:
                    writer.WriteStartObject();
                    foreach (var pair in json.fields)
                    {
                        writer.WritePropertyName(pair.Key);
                        Write(writer, pair.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case string s:
                    writer.WriteValue(s);
                    break;
                case bool b:
                    writer.WriteValue(b);
                    break;
                case float f:
                    writer.WriteRawValue(float.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "null");
                    break;
                case double d:
                    writer.WriteRawValue(double.IsFinite(d) ? d.ToString("R", CultureInfo.InvariantCulture) : "null");
                    break;
                case decimal m:
                    writer.WriteValue(m);
                    break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case IDictionary dict:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        writer.WritePropertyName(entry.Key.ToString());
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items) Write(writer, item);
                    writer.WriteEndArray();
                    break;
                default:
                    writer.WriteValue(value.ToString());
                    break;
            }
        }
    }
}
