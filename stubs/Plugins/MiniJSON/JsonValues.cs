// Stand-in part shared by MiniJSON and WyrmTale: JSON text to plain values and back, through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace MiniJSON
{
    /// <summary>
    /// Values are strings, long, double, bool and null, plus the objects and arrays that each library
    /// makes its own way: the callers pass how.
    /// </summary>
    internal static class JsonValues
    {
        /// <summary>A reader that keeps dates as text and reads every non-integer number as a double.</summary>
        internal static JsonTextReader Reader(string json)
        {
            return new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
        }

        /// <summary>
        /// The value at the reader's token: integers as long, other numbers as double, strings and bools as
        /// they are, an object as makeObject makes it of its fields, an array as makeArray makes it of its
        /// items, null for anything else.
        /// </summary>
        internal static object Read(JsonReader reader, Func<Dictionary<string, object>, object> makeObject, Func<List<object>, object> makeArray)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var fields = new Dictionary<string, object>();
                    ReadFields(reader, fields, makeObject, makeArray);
                    return makeObject(fields);
                case JsonToken.StartArray:
                    var items = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        items.Add(Read(reader, makeObject, makeArray));
                    }
                    return makeArray(items);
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

        /// <summary>Reads the fields of the object whose start the reader is on into fields, as Read reads values.</summary>
        internal static void ReadFields(JsonReader reader, Dictionary<string, object> fields, Func<Dictionary<string, object>, object> makeObject, Func<List<object>, object> makeArray)
        {
            while (reader.Read() && reader.TokenType != JsonToken.EndObject)
            {
                if (reader.TokenType == JsonToken.Comment) continue;
                string key = (string)reader.Value;
                reader.Read();
                fields[key] = Read(reader, makeObject, makeArray);
            }
        }

        /// <summary>
        /// Compact JSON text of value: dictionaries as objects, other collections as arrays, strings, numbers
        /// (null when not finite), bools and null, anything else (an enum, a char...) as its ToString().
        /// asPlain turns a library's own object into one of those, at every depth.
        /// </summary>
        internal static string Write(object value, Func<object, object> asPlain)
        {
            var sb = new StringBuilder();
            using (var writer = new JsonTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)) { Formatting = Formatting.None })
            {
                Write(writer, value, asPlain);
            }
            return sb.ToString();
        }

        static void Write(JsonWriter writer, object value, Func<object, object> asPlain)
        {
            value = asPlain(value);
            switch (value)
            {
                case null:
                    writer.WriteNull();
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
                        Write(writer, entry.Value, asPlain);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items) Write(writer, item, asPlain);
                    writer.WriteEndArray();
                    break;
                default:
                    writer.WriteValue(value.ToString());
                    break;
            }
        }
    }
}
