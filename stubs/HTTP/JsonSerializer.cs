// Replacement for the HTTP plugin's JsonSerializer: JSON over System.Text.Json, as Hashtable/ArrayList/long/double/bool/string.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace HTTP
{
    public class JsonSerializer
    {
        // Objects become Hashtable, arrays ArrayList, whole numbers long, other numbers double.
        public static T Decode<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object value = ToValue(doc.RootElement);
                return value is T ? (T)value : default(T);
            }
        }

        // Writes dictionaries, lists, strings, numbers, bools and null; other objects by their public fields and properties.
        public static string Encode(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static object ToValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        table[p.Name] = ToValue(p.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long whole;
                    return e.TryGetInt64(out whole) ? (object)whole : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter w, object obj)
        {
            if (obj == null)
            {
                w.WriteNullValue();
            }
            else if (obj is string || obj is char)
            {
                w.WriteStringValue(obj.ToString());
            }
            else if (obj is bool)
            {
                w.WriteBooleanValue((bool)obj);
            }
            else if (obj is float)
            {
                w.WriteNumberValue((float)obj);
            }
            else if (obj is double)
            {
                w.WriteNumberValue((double)obj);
            }
            else if (obj is decimal)
            {
                w.WriteNumberValue((decimal)obj);
            }
            else if (obj is Enum || obj.GetType().IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(obj));
            }
            else if (obj is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (obj is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)obj)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(obj));
                }
                foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.CanRead && p.GetIndexParameters().Length == 0)
                    {
                        w.WritePropertyName(p.Name);
                        Write(w, p.GetValue(obj));
                    }
                }
                w.WriteEndObject();
            }
        }
    }
}
