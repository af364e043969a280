// Stand-in for LitJson, the modified build that the sources use (no registry serves it): JsonData with
// ValueAs* and a string indexer that gives null for a missing key. Parsing and writing are handed on
// to Newtonsoft.Json; a JSON null becomes a null JsonData, as LitJson's ToObject gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson {

    public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

    public class JsonData {
        JsonType m_Type;
        object m_Value;
        List<JsonData> m_List;
        Dictionary<string, JsonData> m_Object;

        public JsonData() { }
        JsonData(JsonType type, object value) { m_Type = type; m_Value = value; }

        public bool IsArray { get { return m_Type == JsonType.Array; } }
        public bool IsString { get { return m_Type == JsonType.String; } }
        public bool IsInt { get { return m_Type == JsonType.Int; } }
        public bool IsDouble { get { return m_Type == JsonType.Double; } }
        public bool IsBoolean { get { return m_Type == JsonType.Boolean; } }

        /// <summary>Null when this is not an object or has no such key.</summary>
        public JsonData this[string key] {
            get { return m_Object != null && m_Object.TryGetValue(key, out JsonData d) ? d : null; }
            set {
                if (m_Type == JsonType.None) {
                    SetJsonType(JsonType.Object);
                }
                if (m_Object == null) {
                    throw new InvalidOperationException("JsonData of type " + m_Type + " is not an object");
                }
                m_Object[key] = value;
            }
        }

        public JsonData this[int index] { get { return Items()[index]; } }

        public void SetJsonType(JsonType type) {
            if (type == m_Type) {
                return;
            }
            m_Type = type;
            m_List = type == JsonType.Array ? new List<JsonData>() : null;
            m_Object = type == JsonType.Object ? new Dictionary<string, JsonData>() : null;
            switch (type) {
                case JsonType.String: m_Value = ""; break;
                case JsonType.Int: m_Value = 0; break;
                case JsonType.Long: m_Value = 0L; break;
                case JsonType.Double: m_Value = 0.0; break;
                case JsonType.Boolean: m_Value = false; break;
                default: m_Value = null; break;
            }
        }

        public int Add(JsonData value) {
            if (m_Type == JsonType.None) {
                SetJsonType(JsonType.Array);
            }
            Items().Add(value);
            return m_List.Count - 1;
        }

        public IList<JsonData> ValueAsArray() { return Items(); }
        public int ValueAsInt() { return m_Type == JsonType.Int ? (int)m_Value : checked((int)Number()); }
        public double ValueAsDouble() { return Number(); }

        public bool ValueAsBoolean() {
            if (m_Type == JsonType.Boolean) {
                return (bool)m_Value;
            }
            return m_Type == JsonType.String ? bool.Parse((string)m_Value) : Number() != 0;
        }

        /// <summary>A string's value, a number's or boolean's JSON text, an array's or object's JSON.</summary>
        public string ValueAsString() {
            switch (m_Type) {
                case JsonType.String: return (string)m_Value;
                case JsonType.Boolean: return (bool)m_Value ? "true" : "false";
                case JsonType.Int: case JsonType.Long: case JsonType.Double: return Convert.ToString(m_Value, CultureInfo.InvariantCulture);
                default: return ToJson();
            }
        }

        public string ToJson() { return ToToken().ToString(Formatting.None); }
        public override string ToString() { return ValueAsString(); }

        public static implicit operator JsonData(bool value) { return new JsonData(JsonType.Boolean, value); }
        public static implicit operator JsonData(int value) { return new JsonData(JsonType.Int, value); }
        public static implicit operator JsonData(long value) { return new JsonData(JsonType.Long, value); }
        public static implicit operator JsonData(double value) { return new JsonData(JsonType.Double, value); }
        public static implicit operator JsonData(string value) { return new JsonData(JsonType.String, value); }

        List<JsonData> Items() {
            return m_List ?? throw new InvalidOperationException("JsonData of type " + m_Type + " is not an array");
        }

        double Number() {
            switch (m_Type) {
                case JsonType.Int: case JsonType.Long: case JsonType.Double: return Convert.ToDouble(m_Value, CultureInfo.InvariantCulture);
                case JsonType.Boolean: return (bool)m_Value ? 1 : 0;
                case JsonType.String: return double.Parse((string)m_Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                default: throw new InvalidCastException("JsonData of type " + m_Type + " is not a number");
            }
        }

        // A JsonData that was never given a type is written as an empty object.
        JToken ToToken() {
            switch (m_Type) {
                case JsonType.Array: return new JArray(m_List.Select(Token));
                case JsonType.Object: return new JObject(m_Object.Select(p => new JProperty(p.Key, Token(p.Value))));
                case JsonType.None: return new JObject();
                default: return new JValue(m_Value);
            }
        }

        static JToken Token(JsonData d) { return ReferenceEquals(d, null) ? JValue.CreateNull() : d.ToToken(); }

        internal static JsonData From(JToken t) {
            JsonData d = new JsonData();
            switch (t.Type) {
                case JTokenType.Object:
                    d.SetJsonType(JsonType.Object);
                    foreach (JProperty p in ((JObject)t).Properties()) {
                        d.m_Object[p.Name] = From(p.Value);
                    }
                    return d;
                case JTokenType.Array:
                    d.SetJsonType(JsonType.Array);
                    d.m_List.AddRange(t.Select(From));
                    return d;
                case JTokenType.Integer:
                    long l = t.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (JsonData)(int)l : l;
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Boolean: return t.Value<bool>();
                case JTokenType.String: return t.Value<string>();
                default: return null;
            }
        }
    }

    public static class JsonMapper {
        /// <summary>Null for empty text or a JSON null; bad JSON throws Newtonsoft's JsonReaderException.</summary>
        public static JsonData ToObject(string json) {
            if (string.IsNullOrWhiteSpace(json)) {
                return null;
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }) {
                return JsonData.From(JToken.ReadFrom(reader));
            }
        }

        public static string ToJson(JsonData data) { return ReferenceEquals(data, null) ? "null" : data.ToJson(); }
    }
}
