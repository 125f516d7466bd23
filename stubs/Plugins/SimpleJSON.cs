// Stand-in for the SimpleJSON helper's MiniJsonExtensions: the parsing and writing are handed on to
// System.Text.Json. Objects become Hashtables, arrays ArrayLists, whole numbers longs.
using System.Collections;
using System.Text.Json;

namespace SimpleJSON
{
    public static class MiniJsonExtensions
    {
        /// <summary>The JSON object in the text, or null when the text is not one.</summary>
        public static Hashtable hashtableFromJson(this string json)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                    return ToValue(document.RootElement) as Hashtable;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string toJson(this Hashtable obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject()) table[property.Name] = ToValue(property.Value);
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(ToValue(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long number;
                    return element.TryGetInt64(out number) ? (object)number : element.GetDouble();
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
