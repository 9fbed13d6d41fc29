// Stand-in for the JsonFx library: reads JSON text into ExpandoObject, object[] and plain
// values, handing the parsing on to System.Text.Json.
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public object Read(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            using (JsonDocument belge = JsonDocument.Parse(json))
            {
                return Donustur(belge.RootElement);
            }
        }

        private static object Donustur(JsonElement deger)
        {
            switch (deger.ValueKind)
            {
                case JsonValueKind.Object:
                    IDictionary<string, object> nesne = new ExpandoObject();
                    foreach (JsonProperty alan in deger.EnumerateObject())
                        nesne[alan.Name] = Donustur(alan.Value);
                    return nesne;
                case JsonValueKind.Array:
                    return deger.EnumerateArray().Select(Donustur).ToArray();
                case JsonValueKind.String:
                    return deger.GetString();
                case JsonValueKind.Number:
                    if (deger.TryGetInt32(out int kucuk))
                        return kucuk;
                    if (deger.TryGetInt64(out long buyuk))
                        return buyuk;
                    return deger.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
