// Small replacement for the Boomlagoon.JSON library, written from the project's callers.
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; private set; }
        public double Number { get; private set; }
        public JSONObject Obj { get; private set; }
        public JSONArray Array { get; private set; }
        public bool Boolean { get; private set; }

        private JSONValue(JSONValueType type)
        {
            Type = type;
        }

        /// <summary>
        /// Deep copy: objects and arrays inside the value are copied too.
        /// </summary>
        internal JSONValue(JSONValue other)
        {
            Type = other.Type;
            Str = other.Str;
            Number = other.Number;
            Boolean = other.Boolean;
            Obj = other.Obj == null ? null : new JSONObject(other.Obj);
            Array = other.Array == null ? null : new JSONArray(other.Array);
        }

        // A null string or object becomes a JSON null, so it reads back with Str and Obj null.
        public static implicit operator JSONValue(string str)
        {
            return str == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.String) { Str = str };
        }

        public static implicit operator JSONValue(double number)
        {
            return new JSONValue(JSONValueType.Number) { Number = number };
        }

        public static implicit operator JSONValue(bool boolean)
        {
            return new JSONValue(JSONValueType.Boolean) { Boolean = boolean };
        }

        public static implicit operator JSONValue(JSONObject obj)
        {
            return obj == null ? new JSONValue(JSONValueType.Null) : new JSONValue(JSONValueType.Object) { Obj = obj };
        }

        internal static JSONValue FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return JSONObject.FromElement(e);
                case JsonValueKind.Array:
                    return new JSONValue(JSONValueType.Array) { Array = JSONArray.FromElement(e) };
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
            }
            return new JSONValue(JSONValueType.Null);
        }

        /// <summary>
        /// A string reads as its bare text, without quotes: the callers use ToString() to take a value
        /// that may be a string or a number (charge_type as part of a resource path, userid), so
        /// "abc" gives abc and 6 gives 6. Objects and arrays give compact JSON.
        /// </summary>
        public override string ToString()
        {
            if (Type == JSONValueType.String)
            {
                return Str;
            }
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal void WriteTo(StringBuilder sb)
        {
            switch (Type)
            {
                case JSONValueType.String:
                    WriteString(sb, Str);
                    break;
                case JSONValueType.Number:
                    // JSON has no NaN or Infinity.
                    sb.Append(double.IsFinite(Number) ? Number.ToString("R", CultureInfo.InvariantCulture) : "null");
                    break;
                case JSONValueType.Object:
                    Obj.WriteTo(sb);
                    break;
                case JSONValueType.Array:
                    Array.WriteTo(sb);
                    break;
                case JSONValueType.Boolean:
                    sb.Append(Boolean ? "true" : "false");
                    break;
                default:
                    sb.Append("null");
                    break;
            }
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
