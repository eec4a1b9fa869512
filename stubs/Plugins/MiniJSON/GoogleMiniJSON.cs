// Stand-in for the copy of MiniJSON that ships in the Google.MiniJSON namespace: the same Json class.
namespace Google.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) => global::MiniJSON.Json.Deserialize(json);

        public static string Serialize(object obj) => global::MiniJSON.Json.Serialize(obj);
    }
}
