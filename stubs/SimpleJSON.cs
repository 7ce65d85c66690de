// Stand-in for SimpleJSON: reads the servers' answers through System.Text.Json.
using System.Text.Json;

namespace SimpleJSON {

    public static class JSON {
        public static JSONNode Parse(string text) { return new JSONNode(JsonDocument.Parse(text).RootElement); }
    }

    public class JSONNode {
        readonly JsonElement element;

        public JSONNode(JsonElement element) { this.element = element; }

        // An absent key gives a node whose Value is empty.
        public JSONNode this[string key] {
            get {
                JsonElement child;
                return new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child) ? child : default(JsonElement));
            }
        }

        // A string's text, a number's digits, true or false; empty for null and absent keys.
        public string Value {
            get {
                switch (element.ValueKind) {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null: return "";
                    default: return element.GetRawText();
                }
            }
        }

        public bool AsBool {
            get {
                bool value;
                return bool.TryParse(Value, out value) && value;
            }
        }
    }
}
