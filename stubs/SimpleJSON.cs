// Replacement for the SimpleJSON parser (no registry serves it): JSON.Parse, JSONNode, JSONArray and
// JSONObject as the scripts call them, handing the parsing and writing to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
                return JSONNode.From(document.RootElement.Clone());
        }
    }

    public class JSONNode
    {
        protected readonly JsonElement element;

        protected JSONNode(JsonElement element) { this.element = element; }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Array: return new JSONArray(element);
                case JsonValueKind.Object: return new JSONObject(element);
                default: return new JSONNode(element);
            }
        }

        /// <summary>The value's text: a string without its quotes, anything else as JSON.</summary>
        public string Value { get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); } }

        public virtual JSONNode this[int aIndex] { get { return null; } }

        public virtual IEnumerable<JSONNode> Children { get { return Enumerable.Empty<JSONNode>(); } }

        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }

        private double AsDouble
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
            }
        }

        /// <summary>A node that is not an array gives null.</summary>
        public JSONArray AsArray { get { return this as JSONArray; } }
        /// <summary>
        /// A node that is not an object gives a new empty object here, where SimpleJSON gives null.
        /// </summary>
        public JSONObject AsObject { get { return this as JSONObject ?? (JSONObject)JSON.Parse("{}"); } }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public override string ToString() { return element.GetRawText(); }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JsonElement element) : base(element) { }

        public override JSONNode this[int aIndex]
        {
            // An index outside the array gives null here, where SimpleJSON gives a placeholder
            // node that compares equal to null.
            get { return aIndex >= 0 && aIndex < element.GetArrayLength() ? From(element[aIndex]) : null; }
        }

        public override IEnumerable<JSONNode> Children { get { return element.EnumerateArray().Select(From); } }

        public IEnumerator<JSONNode> GetEnumerator() { return Children.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONObject(JsonElement element) : base(element) { }

        public override IEnumerable<JSONNode> Children { get { return element.EnumerateObject().Select(p => From(p.Value)); } }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return element.EnumerateObject().Select(p => new KeyValuePair<string, JSONNode>(p.Name, From(p.Value))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
