// Small replacement for the Boomlagoon.JSON library, written from the project's callers.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> m_Values = new List<JSONValue>();

        /// <summary>
        /// Unlike Boomlagoon.JSON, where a public constructor and Add build arrays, this stub keeps
        /// its constructor private and has no Add, so arrays come only from parsing or copying.
        /// </summary>
        private JSONArray()
        {
        }

        /// <summary>
        /// Deep copy, as JSONObject's copy constructor makes of the arrays inside it.
        /// </summary>
        internal JSONArray(JSONArray other)
        {
            foreach (JSONValue v in other.m_Values)
            {
                m_Values.Add(new JSONValue(v));
            }
        }

        public int Length
        {
            get { return m_Values.Count; }
        }

        internal static JSONArray FromElement(JsonElement e)
        {
            JSONArray ary = new JSONArray();
            foreach (JsonElement item in e.EnumerateArray())
            {
                ary.m_Values.Add(JSONValue.FromElement(item));
            }
            return ary;
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Compact JSON.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_Values.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                m_Values[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
