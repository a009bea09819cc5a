// Stands in for LitJson's JsonData, with the game's changes: a missing key reads as null, GetKey(int).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public class JsonData
    {
        JsonType _type;
        string _string;
        long _long;
        double _double;
        bool _bool;
        List<JsonData> _list;
        List<KeyValuePair<string, JsonData>> _entries;
        Dictionary<string, int> _index;

        public JsonData() { }
        public JsonData(bool value) { _type = JsonType.Boolean; _bool = value; }
        public JsonData(int value) { _type = JsonType.Int; _long = value; }
        public JsonData(long value) { _type = JsonType.Long; _long = value; }
        public JsonData(double value) { _type = JsonType.Double; _double = value; }
        public JsonData(string value) { _type = JsonType.String; _string = value; }

        public bool IsArray { get { return _type == JsonType.Array; } }
        public bool IsObject { get { return _type == JsonType.Object; } }
        public bool IsString { get { return _type == JsonType.String; } }
        public bool IsInt { get { return _type == JsonType.Int; } }
        public bool IsLong { get { return _type == JsonType.Long; } }
        public bool IsDouble { get { return _type == JsonType.Double; } }
        public bool IsBoolean { get { return _type == JsonType.Boolean; } }

        public JsonType GetJsonType() { return _type; }

        public int Count
        {
            get
            {
                if (_type == JsonType.Array) return _list.Count;
                if (_type == JsonType.Object) return _entries.Count;
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                EnsureObject();
                List<string> keys = new List<string>(_entries.Count);
                foreach (KeyValuePair<string, JsonData> e in _entries) keys.Add(e.Key);
                return keys;
            }
        }

        public string GetKey(int index)
        {
            EnsureObject();
            return _entries[index].Key;
        }

        public JsonData this[string key]
        {
            get
            {
                EnsureObject();
                int i;
                // LitJson's string indexer reads its dictionary directly and throws
                // KeyNotFoundException for a missing key.
                return _index.TryGetValue(key, out i) ? _entries[i].Value : null;
            }
            set
            {
                EnsureObject();
                int i;
                if (_index.TryGetValue(key, out i))
                    _entries[i] = new KeyValuePair<string, JsonData>(key, value);
                else
                {
                    _index[key] = _entries.Count;
                    _entries.Add(new KeyValuePair<string, JsonData>(key, value));
                }
            }
        }

        public JsonData this[int index]
        {
            get
            {
                if (_type == JsonType.Object) return _entries[index].Value;
                EnsureArray();
                return _list[index];
            }
            set
            {
                if (_type == JsonType.Object) { _entries[index] = new KeyValuePair<string, JsonData>(_entries[index].Key, value); return; }
                EnsureArray();
                _list[index] = value;
            }
        }

        public int Add(object value)
        {
            EnsureArray();
            // Any other object is serialized and parsed back through JsonMapper, whereas LitJson's
            // JsonData wraps only bool, int, long, double and string and throws ArgumentException
            // for other types.
            _list.Add(value == null || value is JsonData ? (JsonData)value : JsonMapper.ToJsonData(value));
            return _list.Count - 1;
        }

        internal void EnsureObject()
        {
            if (_type == JsonType.Object) return;
            if (_type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            _type = JsonType.Object;
            _entries = new List<KeyValuePair<string, JsonData>>();
            _index = new Dictionary<string, int>();
        }

        internal void EnsureArray()
        {
            if (_type == JsonType.Array) return;
            if (_type != JsonType.None) throw new InvalidOperationException("Instance of JsonData is not a list");
            _type = JsonType.Array;
            _list = new List<JsonData>();
        }

        public static implicit operator JsonData(bool data) { return new JsonData(data); }
        public static implicit operator JsonData(int data) { return new JsonData(data); }
        public static implicit operator JsonData(long data) { return new JsonData(data); }
        public static implicit operator JsonData(double data) { return new JsonData(data); }
        public static implicit operator JsonData(string data) { return new JsonData(data); }

        public static explicit operator string(JsonData data)
        {
            // LitJson's operator reads the instance's type first, so a null JsonData throws
            // NullReferenceException there instead of giving null.
            if (data == null) return null;
            if (data._type != JsonType.String) throw new InvalidCastException("Instance of JsonData doesn't hold a string");
            return data._string;
        }

        public static explicit operator int(JsonData data)
        {
            if (data == null || data._type != JsonType.Int) throw new InvalidCastException("Instance of JsonData doesn't hold an int");
            return (int)data._long;
        }

        public static explicit operator long(JsonData data)
        {
            if (data == null || (data._type != JsonType.Long && data._type != JsonType.Int)) throw new InvalidCastException("Instance of JsonData doesn't hold a long");
            return data._long;
        }

        public static explicit operator double(JsonData data)
        {
            if (data == null || data._type != JsonType.Double) throw new InvalidCastException("Instance of JsonData doesn't hold a double");
            return data._double;
        }

        public static explicit operator bool(JsonData data)
        {
            if (data == null || data._type != JsonType.Boolean) throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
            return data._bool;
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(new JsonWriter(sb));
            return sb.ToString();
        }

        internal void WriteTo(JsonWriter writer)
        {
            switch (_type)
            {
                case JsonType.Object:
                    writer.WriteObjectStart();
                    foreach (KeyValuePair<string, JsonData> e in _entries)
                    {
                        writer.WritePropertyName(e.Key);
                        if (e.Value == null) writer.Write(null); else e.Value.WriteTo(writer);
                    }
                    writer.WriteObjectEnd();
                    break;
                case JsonType.Array:
                    writer.WriteArrayStart();
                    foreach (JsonData d in _list)
                        if (d == null) writer.Write(null); else d.WriteTo(writer);
                    writer.WriteArrayEnd();
                    break;
                case JsonType.String: writer.Write(_string); break;
                case JsonType.Int:
                case JsonType.Long: writer.Write(_long); break;
                case JsonType.Double: writer.Write(_double); break;
                case JsonType.Boolean: writer.Write(_bool); break;
                default: writer.Write(null); break;
            }
        }

        public override string ToString()
        {
            switch (_type)
            {
                case JsonType.Object: return "JsonData object";
                case JsonType.Array: return "JsonData array";
                case JsonType.String: return _string;
                case JsonType.Int:
                case JsonType.Long: return _long.ToString(CultureInfo.InvariantCulture);
                // Numbers use the invariant culture here, while LitJson's ToString uses the
                // current culture, so under a culture with a decimal comma 1.5 prints as 1,5
                // there.
                case JsonType.Double: return _double.ToString(CultureInfo.InvariantCulture);
                case JsonType.Boolean: return _bool.ToString();
            }
            return "Uninitialized JsonData";
        }
    }
}
