/*
 * Serializes objects to JSON text and parses them back through Newtonsoft.Json, both directions
 * using the shared DData.Settings.
 */
using Newtonsoft.Json;

namespace ETModel
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, DData.Settings);
        }

        public static T FromJson<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text, DData.Settings);
        }
    }
}
