// Stand-in for MiniJSON: Json.Serialize and Json.Deserialize over plain objects (Dictionary<string, object>,
// List<object>, long, double, string, bool, null), handing the text work on to Newtonsoft.Json.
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
                using (var reader = JsonValues.Reader(json))
                {
                    if (!reader.Read()) return null;
                    object value = JsonValues.Read(reader, fields => fields, items => items);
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

        /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as compact JSON text; anything else as its ToString().</summary>
        public static string Serialize(object obj)
        {
            return JsonValues.Write(obj, value => value);
        }
    }
}
