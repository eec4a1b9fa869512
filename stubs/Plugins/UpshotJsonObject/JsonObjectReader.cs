// Stand-in for the JsonObject helper that the analytics and push plugins hand to scripts: a parsed
// JSON object read by key (through Newtonsoft.Json).
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JsonObject
{
    readonly JToken token;

    public JsonObject(string json)
    {
        using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
        {
            token = JToken.ReadFrom(reader);
        }
    }

    JsonObject(JToken token)
    {
        this.token = token;
    }

    /// <summary>True when the object has a field of that name.</summary>
    public bool keyExist(string key) => token is JObject obj && obj.ContainsKey(key);

    /// <summary>
    /// The field's value: a string, long, double or bool; a JsonObject for a nested object or array
    /// (its ToString() is the JSON text); null when the value is null or the field is absent.
    /// </summary>
    public object this[string key]
    {
        get
        {
            if (!(token is JObject obj) || !obj.TryGetValue(key, out JToken value)) return null;
            switch (value.Type)
            {
                case JTokenType.Object:
                case JTokenType.Array:
                    return new JsonObject(value);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    return value.Value<long>();
                case JTokenType.Float:
                    return value.Value<double>();
                case JTokenType.Boolean:
                    return value.Value<bool>();
                default:
                    return ((JValue)value).Value is string s ? s : System.Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Compact JSON text.</summary>
    public override string ToString() => token.ToString(Formatting.None);
}
