// Stand-in for Windows.Data.Json: JSON values, arrays and objects over System.Text.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using global::System.Text.Json.Nodes;

namespace Windows.Data.Json
{
    public enum JsonValueType { Null = 0, Boolean = 1, Number = 2, String = 3, Array = 4, Object = 5 }

    public partial interface IJsonValue
    {
        JsonValueType ValueType { get; }
        string Stringify();
        string GetString();
        double GetNumber();
        bool GetBoolean();
        JsonArray GetArray();
        JsonObject GetObject();
    }

    public sealed partial class JsonValue : IJsonValue
    {
        readonly object _value; // null, bool, double or string
        JsonValue(object value) { _value = value; }

        public static JsonValue CreateStringValue(string input) => new JsonValue(input ?? "");
        public static JsonValue CreateBooleanValue(bool input) => new JsonValue(input);
        public static JsonValue CreateNumberValue(double input) => new JsonValue(input);
        public static JsonValue CreateNullValue() => new JsonValue(null);

        public JsonValueType ValueType => _value switch { null => JsonValueType.Null, bool => JsonValueType.Boolean, double => JsonValueType.Number, _ => JsonValueType.String };
        public string GetString() => _value as string ?? throw new InvalidOperationException("JSON value is not a string");
        public double GetNumber() => _value is double d ? d : throw new InvalidOperationException("JSON value is not a number");
        public bool GetBoolean() => _value is bool b ? b : throw new InvalidOperationException("JSON value is not a boolean");
        public JsonArray GetArray() => throw new InvalidOperationException("JSON value is not an array");
        public JsonObject GetObject() => throw new InvalidOperationException("JSON value is not an object");
        public string Stringify() => JsonText.ToNode(this)?.ToJsonString() ?? "null";
        public override string ToString() => Stringify();
    }

    public sealed partial class JsonArray : List<IJsonValue>, IJsonValue
    {
        public static JsonArray Parse(string input) => JsonText.FromNode(JsonNode.Parse(input)).GetArray();

        public JsonValueType ValueType => JsonValueType.Array;
        public string GetString() => throw new InvalidOperationException("JSON value is not a string");
        public double GetNumber() => throw new InvalidOperationException("JSON value is not a number");
        public bool GetBoolean() => throw new InvalidOperationException("JSON value is not a boolean");
        public JsonArray GetArray() => this;
        public JsonObject GetObject() => throw new InvalidOperationException("JSON value is not an object");
        public string Stringify() => JsonText.ToNode(this).ToJsonString();
        public override string ToString() => Stringify();
    }

    public sealed partial class JsonObject : Dictionary<string, IJsonValue>, IJsonValue
    {
        public static JsonObject Parse(string input) => JsonText.FromNode(JsonNode.Parse(input)).GetObject();

        public void SetNamedValue(string name, IJsonValue value) => this[name] = value;
        /// <summary>
        /// A missing name throws KeyNotFoundException from the dictionary here, where Windows
        /// throws a COMException.
        /// </summary>
        public string GetNamedString(string name) => this[name].GetString();
        public double GetNamedNumber(string name) => this[name].GetNumber();
        public bool GetNamedBoolean(string name) => this[name].GetBoolean();

        public JsonValueType ValueType => JsonValueType.Object;
        public string GetString() => throw new InvalidOperationException("JSON value is not a string");
        public double GetNumber() => throw new InvalidOperationException("JSON value is not a number");
        public bool GetBoolean() => throw new InvalidOperationException("JSON value is not a boolean");
        public JsonArray GetArray() => throw new InvalidOperationException("JSON value is not an array");
        public JsonObject GetObject() => this;
        public string Stringify() => JsonText.ToNode(this).ToJsonString();
        public override string ToString() => Stringify();
    }

    /// <summary>Converts between these values and System.Text.Json nodes.</summary>
    static partial class JsonText
    {
        internal static JsonNode ToNode(IJsonValue v)
        {
            switch (v.ValueType)
            {
                case JsonValueType.Null: return null;
                case JsonValueType.Boolean: return global::System.Text.Json.Nodes.JsonValue.Create(v.GetBoolean());
                case JsonValueType.Number: return global::System.Text.Json.Nodes.JsonValue.Create(v.GetNumber());
                case JsonValueType.String: return global::System.Text.Json.Nodes.JsonValue.Create(v.GetString());
                case JsonValueType.Array: return new global::System.Text.Json.Nodes.JsonArray(v.GetArray().Select(ToNode).ToArray());
                default:
                    var o = new global::System.Text.Json.Nodes.JsonObject();
                    foreach (var kv in v.GetObject()) o[kv.Key] = ToNode(kv.Value);
                    return o;
            }
        }

        internal static IJsonValue FromNode(JsonNode n)
        {
            switch (n)
            {
                case null: return JsonValue.CreateNullValue();
                case global::System.Text.Json.Nodes.JsonArray a:
                    var arr = new JsonArray();
                    foreach (var item in a) arr.Add(FromNode(item));
                    return arr;
                case global::System.Text.Json.Nodes.JsonObject o:
                    var obj = new JsonObject();
                    foreach (var kv in o) obj[kv.Key] = FromNode(kv.Value);
                    return obj;
            }
            var e = n.GetValue<global::System.Text.Json.JsonElement>();
            switch (e.ValueKind)
            {
                case global::System.Text.Json.JsonValueKind.True: return JsonValue.CreateBooleanValue(true);
                case global::System.Text.Json.JsonValueKind.False: return JsonValue.CreateBooleanValue(false);
                case global::System.Text.Json.JsonValueKind.Number: return JsonValue.CreateNumberValue(e.GetDouble());
                default: return JsonValue.CreateStringValue(e.GetString());
            }
        }
    }
}
