// Stand-in for MiniJSON: Json.Serialize and Json.Deserialize over plain objects (Dictionary<string, object>,
// List<object>, long, double, string, bool, null), handing the text work on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses JSON text into dictionaries, lists, long, double, string, bool and null; null for bad or empty text.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    if (!reader.Read()) return null;
                    object value = Read(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment) return null;
                    }
                    return value;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Read(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dict = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        string key = (string)reader.Value;
                        reader.Read();
                        dict[key] = Read(reader);
                    }
                    return dict;
                case JsonToken.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        list.Add(Read(reader));
                    }
                    return list;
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

        /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as compact JSON text; anything else as its ToString().</summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            using (var writer = new JsonTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)) { Formatting = Formatting.None })
            {
                Write(writer, obj);
            }
            return sb.ToString();
        }

        static void Write(JsonWriter writer, object value)
        {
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
                case char c:
                    writer.WriteValue(c.ToString());
                    break;
                case Enum e:
                    writer.WriteValue(e.ToString());
                    break;
                case float f:
                    writer.WriteRawValue(Number(f.ToString("R", CultureInfo.InvariantCulture), !float.IsFinite(f)));
                    break;
                case double d:
                    writer.WriteRawValue(Number(d.ToString("R", CultureInfo.InvariantCulture), !double.IsFinite(d)));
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

        static string Number(string text, bool notFinite) => notFinite ? "null" : text;
    }
}
