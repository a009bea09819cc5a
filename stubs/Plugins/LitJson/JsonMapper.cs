// Stands in for LitJson's JsonMapper: parsing through Newtonsoft.Json's reader, writing through JsonWriter.
using System;
using System.Collections;
using System.IO;
using System.Numerics;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                if (!reader.Read()) return null;
                JsonData data = Read(reader);
                if (reader.Read()) throw new JsonReaderException("Unexpected content after the JSON value");
                return data;
            }
        }

        static JsonData Read(JsonTextReader reader)
        {
            while (reader.TokenType == JsonToken.Comment) reader.Read();
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    JsonData obj = new JsonData();
                    obj.EnsureObject();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        string name = (string)reader.Value;
                        reader.Read();
                        obj[name] = Read(reader);
                    }
                    return obj;
                case JsonToken.StartArray:
                    JsonData list = new JsonData();
                    list.EnsureArray();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        if (reader.TokenType == JsonToken.Comment) continue;
                        list.Add(Read(reader));
                    }
                    return list;
                case JsonToken.Integer:
                    if (reader.Value is BigInteger) return new JsonData((double)(BigInteger)reader.Value);
                    long l = Convert.ToInt64(reader.Value);
                    return l >= int.MinValue && l <= int.MaxValue ? new JsonData((int)l) : new JsonData(l);
                case JsonToken.Float: return new JsonData(Convert.ToDouble(reader.Value));
                case JsonToken.String: return new JsonData((string)reader.Value);
                case JsonToken.Boolean: return new JsonData((bool)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined: return null;
            }
            throw new JsonReaderException("Unexpected token " + reader.TokenType);
        }

        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(obj, new JsonWriter(sb));
            return sb.ToString();
        }

        internal static JsonData ToJsonData(object obj) { return ToObject(ToJson(obj)); }

        /// <summary>
        /// This recursion has no depth limit, while LitJson's WriteValue throws JsonException once
        /// nesting passes its maximum depth of 100.
        /// </summary>
        static void WriteValue(object obj, JsonWriter writer)
        {
            if (obj == null) { writer.Write(null); return; }
            if (obj is JsonData) { ((JsonData)obj).WriteTo(writer); return; }
            if (obj is string) { writer.Write((string)obj); return; }
            if (obj is bool) { writer.Write((bool)obj); return; }
            if (obj is double) { writer.Write((double)obj); return; }
            if (obj is float) { writer.Write((double)(float)obj); return; }
            if (obj is decimal) { writer.Write((decimal)obj); return; }
            if (obj is ulong) { writer.Write((ulong)obj); return; }
            if (obj is Enum) { writer.Write(Convert.ToInt64(obj)); return; }
            if (obj is int || obj is long || obj is short || obj is byte || obj is sbyte || obj is ushort || obj is uint) { writer.Write(Convert.ToInt64(obj)); return; }
            if (obj is char || obj is DateTime) { writer.Write(Convert.ToString(obj, System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (obj is IDictionary)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry e in (IDictionary)obj)
                {
                    writer.WritePropertyName(Convert.ToString(e.Key, System.Globalization.CultureInfo.InvariantCulture));
                    WriteValue(e.Value, writer);
                }
                writer.WriteObjectEnd();
                return;
            }
            if (obj is IEnumerable)
            {
                writer.WriteArrayStart();
                foreach (object o in (IEnumerable)obj) WriteValue(o, writer);
                writer.WriteArrayEnd();
                return;
            }
            writer.WriteObjectStart();
            Type type = obj.GetType();
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                writer.WritePropertyName(p.Name);
                WriteValue(p.GetValue(obj), writer);
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(f.GetValue(obj), writer);
            }
            writer.WriteObjectEnd();
        }
    }
}
