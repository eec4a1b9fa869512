// Stand-in for the JSONObject library: a JSON value (object, array, string, number, bool or null)
// that is built field by field and written as JSON text, or parsed from text (through Newtonsoft.Json).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class JSONObject
{
    enum Kind { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Kind kind = Kind.NULL;
    bool integral;
    long integer;
    double number;

    /// <summary>The values of an object's fields (in step with keys), or an array's items.</summary>
    public List<JSONObject> list;
    /// <summary>The field names of an object.</summary>
    public List<string> keys;
    /// <summary>The text of a string value; null for any other kind.</summary>
    public string str;
    /// <summary>The value of a number.</summary>
    public float n;
    /// <summary>The value of a bool.</summary>
    public bool b;

    public JSONObject()
    {
    }

    /// <summary>
    /// strict is not read here, so bare text such as 5 or "a" parses into a number or string;
    /// JSONObject with strict set leaves text that does not start with [ or { as a null value.
    /// </summary>
    public JSONObject(string str, bool strict)
    {
        if (string.IsNullOrWhiteSpace(str)) return;
        using (var reader = new JsonTextReader(new StringReader(str)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
        {
            if (!reader.Read()) return;
            Read(reader, this);
        }
    }

    JSONObject(Kind kind)
    {
        this.kind = kind;
    }

    static JSONObject Read(JsonReader reader, JSONObject into)
    {
        var o = into ?? new JSONObject();
        switch (reader.TokenType)
        {
            case JsonToken.StartObject:
                o.MakeObject();
                while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                {
                    if (reader.TokenType == JsonToken.Comment) continue;
                    string key = (string)reader.Value;
                    reader.Read();
                    o.keys.Add(key);
                    o.list.Add(Read(reader, null));
                }
                break;
            case JsonToken.StartArray:
                o.MakeArray();
                while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                {
                    if (reader.TokenType == JsonToken.Comment) continue;
                    o.list.Add(Read(reader, null));
                }
                break;
            case JsonToken.String:
                o.kind = Kind.STRING;
                o.str = (string)reader.Value;
                break;
            case JsonToken.Integer:
                o.SetNumber(System.Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
                break;
            case JsonToken.Float:
                o.SetNumber(System.Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                break;
            case JsonToken.Boolean:
                o.kind = Kind.BOOL;
                o.b = (bool)reader.Value;
                break;
            default:
                o.kind = Kind.NULL;
                break;
        }
        return o;
    }

    void MakeObject()
    {
        if (kind == Kind.OBJECT) return;
        kind = Kind.OBJECT;
        list = new List<JSONObject>();
        keys = new List<string>();
    }

    void MakeArray()
    {
        if (kind == Kind.ARRAY) return;
        kind = Kind.ARRAY;
        list = new List<JSONObject>();
        keys = null;
    }

    void SetNumber(long value)
    {
        kind = Kind.NUMBER;
        integral = true;
        integer = value;
        number = value;
        n = value;
    }

    void SetNumber(double value)
    {
        kind = Kind.NUMBER;
        integral = false;
        number = value;
        n = (float)value;
    }

    static JSONObject Create(string value) => value == null ? new JSONObject(Kind.NULL) : new JSONObject(Kind.STRING) { str = value };
    static JSONObject Create(long value) { var o = new JSONObject(); o.SetNumber(value); return o; }

    // ---- building ---------------------------------------------------------------------------
    public void AddField(string name, JSONObject obj)
    {
        // A null (empty) object turns into an object once it gets a field, as a new JSONObject() does.
        MakeObject();
        keys.Add(name);
        list.Add(obj ?? new JSONObject(Kind.NULL));
    }

    public void AddField(string name, string val) => AddField(name, Create(val));
    public void AddField(string name, int val) => AddField(name, Create((long)val));

    public void Add(JSONObject obj)
    {
        MakeArray();
        list.Add(obj ?? new JSONObject(Kind.NULL));
    }

    public void Add(string val) => Add(Create(val));

    public bool HasField(string name) => kind == Kind.OBJECT && keys.Contains(name);

    public void RemoveField(string name)
    {
        if (kind != Kind.OBJECT) return;
        int index = keys.IndexOf(name);
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    // ---- reading ----------------------------------------------------------------------------
    /// <summary>The value of the named field, or null when the field is absent.</summary>
    public JSONObject this[string name]
    {
        get
        {
            if (kind != Kind.OBJECT) return null;
            int index = keys.IndexOf(name);
            return index < 0 ? null : list[index];
        }
    }

    // ---- writing ----------------------------------------------------------------------------
    /// <summary>Compact JSON text of the value.</summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        using (var writer = new JsonTextWriter(new StringWriter(sb, CultureInfo.InvariantCulture)) { Formatting = Formatting.None })
        {
            Write(writer);
        }
        return sb.ToString();
    }

    void Write(JsonWriter writer)
    {
        switch (kind)
        {
            case Kind.OBJECT:
                writer.WriteStartObject();
                for (int i = 0; i < list.Count; i++)
                {
                    writer.WritePropertyName(keys[i]);
                    list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Kind.ARRAY:
                writer.WriteStartArray();
                foreach (var item in list) item.Write(writer);
                writer.WriteEndArray();
                break;
            case Kind.STRING:
                writer.WriteValue(str);
                break;
            case Kind.NUMBER:
                if (integral) writer.WriteValue(integer);
                else writer.WriteRawValue(FormatDouble(number));
                break;
            case Kind.BOOL:
                writer.WriteValue(b);
                break;
            default:
                writer.WriteNull();
                break;
        }
    }

    static string FormatDouble(double value)
    {
        if (double.IsNaN(value) || double.IsInfinity(value)) return "null";
        return value.ToString("R", CultureInfo.InvariantCulture);
    }
}
