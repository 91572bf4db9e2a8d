// Small replacement for the Boomlagoon.JSON library, written from the project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> m_Values = new Dictionary<string, JSONValue>();

        public JSONObject()
        {
        }

        /// <summary>
        /// Deep copy: nested objects and arrays are copied, so changing the copy leaves the original
        /// as it was.
        /// </summary>
        public JSONObject(JSONObject other)
        {
            if (other != null)
            {
                foreach (KeyValuePair<string, JSONValue> kv in other.m_Values)
                {
                    m_Values[kv.Key] = new JSONValue(kv.Value);
                }
            }
        }

        /// <summary>
        /// The value under key, or null when the key is missing.
        /// </summary>
        public JSONValue this[string key]
        {
            get
            {
                JSONValue value;
                m_Values.TryGetValue(key, out value);
                return value;
            }
            set
            {
                m_Values[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return m_Values.ContainsKey(key);
        }

        /// <summary>
        /// The object under key, or null when the key is missing or holds no object.
        /// </summary>
        public JSONObject GetObject(string key)
        {
            JSONValue value = this[key];
            return value == null ? null : value.Obj;
        }

        public void Remove(string key)
        {
            m_Values.Remove(key);
        }

        /// <summary>
        /// Parses a JSON text whose top level is an object. Returns null for null, empty or invalid
        /// text, and for any other top level (a bare string, number or array).
        /// </summary>
        public static JSONObject Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    {
                        return null;
                    }
                    return FromElement(doc.RootElement);
                }
            }
            catch (Exception)
            {
                // Malformed text.
                return null;
            }
        }

        internal static JSONObject FromElement(JsonElement e)
        {
            JSONObject obj = new JSONObject();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                obj.m_Values[p.Name] = JSONValue.FromElement(p.Value);
            }
            return obj;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Compact JSON, keys in the order they were first set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool bFirst = true;
            foreach (KeyValuePair<string, JSONValue> kv in m_Values)
            {
                if (!bFirst)
                {
                    sb.Append(',');
                }
                bFirst = false;
                JSONValue.WriteString(sb, kv.Key);
                sb.Append(':');
                if (kv.Value == null)
                {
                    sb.Append("null");
                }
                else
                {
                    kv.Value.WriteTo(sb);
                }
            }
            sb.Append('}');
        }
    }
}
