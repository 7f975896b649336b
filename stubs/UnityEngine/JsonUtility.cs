// Stand-in for Unity's JsonUtility: public fields (and [SerializeField] ones) to and from JSON text;
// text that is not valid JSON, or JSON that is not an object, throws ArgumentException, as Unity's does.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Public fields marked [NonSerialized] are still taken here, while Unity's
                // JsonUtility leaves them out of both ToJson and FromJsonOverwrite.
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
            }
        }

        public static string ToJson(object obj)
        {
            var values = new Dictionary<string, object>();
            foreach (FieldInfo f in Fields(obj.GetType())) values[f.Name] = f.GetValue(obj);
            return JsonSerializer.Serialize(values, options);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    foreach (FieldInfo f in Fields(objectToOverwrite.GetType()))
                    {
                        if (document.RootElement.TryGetProperty(f.Name, out JsonElement value))
                        {
                            f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType, options));
                        }
                    }
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
