// Stand-in for the outside SimpleJson library (not to be had here): only the members SelnoRa calls,
// handing the work to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object> { }

    public class JsonArray : List<object> { }

    public static class SimpleJson
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static object DeserializeObject(string json)
        {
            return ToObject(JsonConvert.DeserializeObject<JToken>(json, Settings));
        }

        static object ToObject(JToken token)
        {
            if (token is JObject obj)
            {
                JsonObject result = new JsonObject();
                foreach (JProperty p in obj.Properties())
                    result[p.Name] = ToObject(p.Value);
                return result;
            }
            if (token is JArray arr)
            {
                JsonArray result = new JsonArray();
                result.AddRange(arr.Select(ToObject));
                return result;
            }
            return (token as JValue)?.Value;
        }
    }
}
