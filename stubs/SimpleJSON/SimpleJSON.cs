// Stands in for the SimpleJSON library (JSON.Parse and the JSONNode it gives).
// Only the members the launcher's scripts call are here; the parsing and the reading are handed on
// to System.Text.Json. A key that isn't there, or text that isn't JSON, gives an empty node: its
// Value is "", it has no keys and no items, and it isn't a JSON null.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return new JSONNode(default(JsonElement));
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON, Options))
                {
                    return new JSONNode(document.RootElement.Clone());
                }
            }
            catch (JsonException)
            {
                return new JSONNode(default(JsonElement));
            }
        }
    }

    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        // Undefined (the default element) is the empty node.
        private readonly JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        public JSONNode AsArray
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array)
                {
                    return this;
                }
                // A node that is not an array gives an empty node here; in SimpleJSON, AsArray
                // gives null.
                return new JSONNode(default(JsonElement));
            }
        }

        public int Count
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.Array:
                        return element.GetArrayLength();
                    case JsonValueKind.Object:
                        int count = 0;
                        foreach (JsonProperty property in element.EnumerateObject())
                        {
                            count++;
                        }
                        return count;
                    default:
                        return 0;
                }
            }
        }

        public bool HasKey(string aKey)
        {
            JsonElement value;
            return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out value);
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out value))
                {
                    return new JSONNode(value);
                }
                // In SimpleJSON a missing key gives a node that compares equal to null; this empty
                // node does not, so only Value, Count and HasKey show that the key is missing.
                return new JSONNode(default(JsonElement));
            }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String:
                        return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        // A number keeps its text as written, so 1.50 stays "1.50"; SimpleJSON
                        // stores it as a double and gives "1.5".
                        return element.GetRawText();
                    default:
                        return "";
                }
            }
        }

        public bool IsNull
        {
            get { return element.ValueKind == JsonValueKind.Null; }
        }

        public bool IsArray
        {
            get { return element.ValueKind == JsonValueKind.Array; }
        }

        public bool IsString
        {
            get { return element.ValueKind == JsonValueKind.String; }
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    yield return new KeyValuePair<string, JSONNode>("", new JSONNode(item));
                }
            }
            else if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    yield return new KeyValuePair<string, JSONNode>(property.Name, new JSONNode(property.Value));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator string(JSONNode aNode)
        {
            return aNode == null ? null : aNode.Value;
        }
    }
}
