// Stand-in for WyrmTale's JSON class: a set of named values (strings, numbers, bools, nested JSON,
// arrays) with `serialized` reading and writing it as JSON text (through Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using Newtonsoft.Json;

namespace WyrmTale
{
    public class JSON
    {
        readonly Dictionary<string, object> fields;

        public JSON() : this(new Dictionary<string, object>()) { }

        JSON(Dictionary<string, object> fields)
        {
            this.fields = fields;
        }

        /// <summary>The value stored under key (the same object that was set), or null.</summary>
        public object this[string key]
        {
            get => fields.TryGetValue(key, out var value) ? value : null;
            set => fields[key] = value;
        }

        /// <summary>The JSON text of all fields; setting it replaces the fields with the parsed text.</summary>
        public string serialized
        {
            get => JsonValues.Write(this, AsPlain);
            set
            {
                fields.Clear();
                if (string.IsNullOrWhiteSpace(value)) return;
                using (var reader = JsonValues.Reader(value))
                {
                    if (reader.Read() && reader.TokenType == JsonToken.StartObject)
                        JsonValues.ReadFields(reader, fields, ToJSON, ItemArray);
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
        // A nested object reads back as a JSON, and an array of objects as JSON[], as they were written;
        // any other array as object[].
        static object ToJSON(Dictionary<string, object> fields) => new JSON(fields);

        static object ItemArray(List<object> items)
        {
            if (items.Count > 0 && items.TrueForAll(i => i is JSON))
                return items.ConvertAll(i => (JSON)i).ToArray();
            return items.ToArray();
        }

        static object AsPlain(object value) => value is JSON json ? json.fields : value;
    }
}
