// Stand-in for the SimpleJSON library (JSON.Parse, JSONNode, JSONClass, JSONArray, JSONData): headless,
// parsing through System.Text.Json, writing compact JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }

    // A plain JSONNode is what a look-up of an absent key or index gives: it equals null and reads as "", 0, false, [].
    public class JSONNode
    {
        public virtual JSONNode this[string aKey] => new JSONNode();
        public virtual JSONNode this[int aIndex] => new JSONNode();
        public virtual string Value => "";
        public virtual int Count => 0;
        /// <summary>
        /// A missing key gives an empty array here, whereas in SimpleJSON AsArray on a missing key
        /// is null.
        /// </summary>
        public virtual JSONArray AsArray => IsNull ? new JSONArray() : this as JSONArray;
        public virtual int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        public virtual bool AsBool => bool.TryParse(Value, out bool b) ? b : Value != "" && Value != "0";
        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add(null, aItem);
        internal virtual bool IsNull => true;
        public override string ToString() => "";

        public static bool operator ==(JSONNode a, object b) => b is null ? a is null || a.IsNull : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();

        // Like the library: an empty text gives null, malformed JSON throws.
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using var doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: var o = new JSONClass(); foreach (var p in e.EnumerateObject()) o.Add(p.Name, From(p.Value)); return o;
                case JsonValueKind.Array: var a = new JSONArray(); foreach (var i in e.EnumerateArray()) a.Add(From(i)); return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                case JsonValueKind.Number: return new JSONData(e.GetRawText(), 'n');
                case JsonValueKind.True: case JsonValueKind.False: return new JSONData(e.GetBoolean());
                default: return new JSONData((string)null);
            }
        }

        internal static string Quote(string s)
        {
            var b = new StringBuilder("\"");
            foreach (char c in s)
                b.Append(c switch { '"' => "\\\"", '\\' => "\\\\", '\n' => "\\n", '\r' => "\\r", '\t' => "\\t", < ' ' => $"\\u{(int)c:x4}", _ => c.ToString() });
            return b.Append('"').ToString();
        }
    }

    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();
        /// <summary>
        /// Read only here. The library's indexer also has a setter, and its missing-key result adds
        /// the key when assigned to; here a miss gives a fresh node that belongs to nothing.
        /// </summary>
        public override JSONNode this[string aKey] => aKey != null && m_Dict.TryGetValue(aKey, out var n) ? n : new JSONNode();
        public override int Count => m_Dict.Count;
        public override void Add(string aKey, JSONNode aItem) => m_Dict[aKey ?? Guid.NewGuid().ToString()] = aItem ?? new JSONData((string)null);
        internal override bool IsNull => false;
        public override string ToString() => "{" + string.Join(",", m_Dict.Select(p => Quote(p.Key) + ":" + p.Value)) + "}";
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> m_List = new List<JSONNode>();
        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONNode();
        public override int Count => m_List.Count;
        public override void Add(string aKey, JSONNode aItem) => m_List.Add(aItem ?? new JSONData((string)null));
        internal override bool IsNull => false;
        public override string ToString() => "[" + string.Join(",", m_List) + "]";
    }

    // Keeps its text and whether it is a string, a number ('n'), a bool ('b') or JSON null ('0', which equals null).
    public class JSONData : JSONNode
    {
        readonly string m_Data;
        readonly char m_Kind;
        public JSONData(string aData) : this(aData, aData == null ? '0' : 's') { }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), 'n') { }
        public JSONData(bool aData) : this(aData ? "true" : "false", 'b') { }
        internal JSONData(string aData, char aKind) { m_Data = aData; m_Kind = aKind; }
        public override string Value => m_Data ?? "";
        internal override bool IsNull => m_Kind == '0';
        public override string ToString() => m_Kind == 's' ? Quote(m_Data) : m_Kind == '0' ? "null" : m_Data;
    }
}
