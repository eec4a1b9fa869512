// Stand-in for the translation service (the Cloud Translation v2 API's translate call) that the chat
// screens translate other players' messages with. It knows no languages: each text comes back as it
// was sent, in the service's reply shape.
using System.Web;
using System.Text.Json;

namespace GameServer
{
    public static class TranslationStandIn
    {
        /// <summary>The path that AppConfig's googleTranslateURL names on this server.</summary>
        public const string Path = "/language/translate/v2";

        /// <summary>The reply to a query with one or more q values: a translation for each, in order.</summary>
        public static byte[] Answer(string query)
        {
            var values = HttpUtility.ParseQueryString(query ?? "");
            var translations = new System.Collections.Generic.List<object>();
            foreach (string text in values.GetValues("q") ?? new string[0])
                translations.Add(new { translatedText = text });
            return System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { data = new { translations } }));
        }
    }
}
