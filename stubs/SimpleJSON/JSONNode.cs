// Stand-in for SimpleJSON (JSON, JSONNode, JSONArray, JSONObject): a JSON node tree parsed with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    internal enum JSONNodeType { Array, Object, String, Number, NullValue, Boolean, None }

    public static class JSON
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        // Returns null when the text is not JSON.
        public static JSONNode Parse(string aJSON)
        {
            // Only strict JSON is accepted, apart from trailing commas and comments. Input that
            // SimpleJSON's lenient parser would still read, such as unquoted keys or values, gives
            // null here rather than a tree.
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aJSON.Trim('\uFEFF', ' ', '\t', '\r', '\n'), Options))
                {
                    return Build(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static JSONNode Build(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Set(p.Name, Build(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(Build(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONNode(JSONNodeType.String, e.GetString());
                case JsonValueKind.Number:
                    return new JSONNode(JSONNodeType.Number, e.GetDouble().ToString("R", CultureInfo.InvariantCulture));
                case JsonValueKind.True:
                    return new JSONNode(JSONNodeType.Boolean, "true");
                case JsonValueKind.False:
                    return new JSONNode(JSONNodeType.Boolean, "false");
                default:
                    return new JSONNode(JSONNodeType.NullValue, "null");
            }
        }
    }

    // A leaf value (string, number, boolean, null), or a missing entry (Tag None), which compares equal to null.
    public class JSONNode : IEnumerable<JSONNode>
    {
        readonly JSONNodeType tag;
        readonly string text;

        internal JSONNode(JSONNodeType tag, string text)
        {
            this.tag = tag;
            this.text = text;
        }

        internal static JSONNode Missing() { return new JSONNode(JSONNodeType.None, string.Empty); }

        internal JSONNodeType Tag { get { return tag; } }

        /// <summary>
        /// In this stub the indexers are read-only, unlike SimpleJSON, whose indexers also assign.
        /// Nodes can be added only through the internal Add and Set, which Parse uses.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return Missing(); } }

        public virtual JSONNode this[int aIndex] { get { return Missing(); } }

        public virtual string Value { get { return text; } }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        // A missing entry reads as an empty array or object, as SimpleJSON's lazy nodes do.
        public JSONArray AsArray { get { return tag == JSONNodeType.None ? new JSONArray() : this as JSONArray; } }

        public double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool b;
                if (bool.TryParse(Value, out b)) return b;
                return !string.IsNullOrEmpty(Value);
            }
        }

        public IEnumerator<JSONNode> GetEnumerator() { return Children.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal virtual void Write(Utf8JsonWriter w)
        {
            switch (tag)
            {
                case JSONNodeType.String: w.WriteStringValue(text); break;
                case JSONNodeType.Number: w.WriteNumberValue(AsDouble); break;
                case JSONNodeType.Boolean: w.WriteBooleanValue(text == "true"); break;
                default: w.WriteNullValue(); break;
            }
        }

        static bool IsNullLike(JSONNode n)
        {
            return ReferenceEquals(n, null) || n.Tag == JSONNodeType.None || n.Tag == JSONNodeType.NullValue;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return IsNullLike(a);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public JSONArray() : base(JSONNodeType.Array, string.Empty) { }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : Missing(); }
        }

        public override int Count { get { return items.Count; } }

        public override IEnumerable<JSONNode> Children { get { return items; } }

        internal void Add(JSONNode node) { items.Add(node); }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (JSONNode n in items) n.Write(w);
            w.WriteEndArray();
        }
    }

    public class JSONObject : JSONNode
    {
        readonly List<string> keys = new List<string>();
        readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public JSONObject() : base(JSONNodeType.Object, string.Empty) { }

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                return aKey != null && values.TryGetValue(aKey, out n) ? n : Missing();
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < keys.Count ? values[keys[aIndex]] : Missing(); }
        }

        public override int Count { get { return keys.Count; } }

        public override IEnumerable<JSONNode> Children
        {
            get { foreach (string k in keys) yield return values[k]; }
        }

        // A repeated key keeps its first position and takes the last value.
        internal void Set(string key, JSONNode node)
        {
            if (!values.ContainsKey(key)) keys.Add(key);
            values[key] = node;
        }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (string k in keys)
            {
                w.WritePropertyName(k);
                values[k].Write(w);
            }
            w.WriteEndObject();
        }
    }
}
