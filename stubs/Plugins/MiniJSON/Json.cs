// Stand-in for MiniJSON: Json.Serialize over plain objects (Dictionary<string, object>, List<object>,
// numbers, string, bool, null), handing the text work on to Newtonsoft.Json.
namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as compact JSON text; anything else as its ToString().</summary>
        public static string Serialize(object obj)
        {
            return JsonValues.Write(obj, value => value);
        }
    }
}
