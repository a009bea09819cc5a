// Stands in for LitJson's JsonWriter: writes compact JSON into a StringBuilder, non-ASCII as \uXXXX.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public class JsonWriter
    {
        readonly StringBuilder _sb;
        readonly Stack<bool> _first = new Stack<bool>();

        public JsonWriter() : this(new StringBuilder()) { }
        public JsonWriter(StringBuilder sb) { _sb = sb; }

        bool _afterName;

        /// <summary>
        /// No context checks are made here, whereas LitJson's writer validates by default and
        /// throws JsonException for, say, a property name inside an array or an end without a
        /// start.
        /// </summary>
        void Value()
        {
            if (_afterName) { _afterName = false; return; }
            if (_first.Count == 0) return;
            if (!_first.Pop()) _sb.Append(',');
            _first.Push(false);
        }

        public void WriteObjectStart() { Value(); _sb.Append('{'); _first.Push(true); }
        public void WriteObjectEnd() { _first.Pop(); _sb.Append('}'); }
        public void WriteArrayStart() { Value(); _sb.Append('['); _first.Push(true); }
        public void WriteArrayEnd() { _first.Pop(); _sb.Append(']'); }

        public void WritePropertyName(string name)
        {
            Value();
            WriteString(name);
            _sb.Append(':');
            _afterName = true;
        }

        public void Write(string str)
        {
            Value();
            if (str == null) _sb.Append("null"); else WriteString(str);
        }

        public void Write(bool boolean) { Value(); _sb.Append(boolean ? "true" : "false"); }
        public void Write(int number) { Write((long)number); }
        public void Write(long number) { Value(); _sb.Append(number.ToString(CultureInfo.InvariantCulture)); }
        public void Write(ulong number) { Value(); _sb.Append(number.ToString(CultureInfo.InvariantCulture)); }
        public void Write(decimal number) { Value(); _sb.Append(number.ToString(CultureInfo.InvariantCulture)); }

        public void Write(double number)
        {
            Value();
            string s = number.ToString("R", CultureInfo.InvariantCulture);
            _sb.Append(s);
            if (s.IndexOf('.') == -1 && s.IndexOf('E') == -1) _sb.Append(".0");
        }

        void WriteString(string str)
        {
            _sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '\n': _sb.Append("\\n"); continue;
                    case '\r': _sb.Append("\\r"); continue;
                    case '\t': _sb.Append("\\t"); continue;
                    case '\f': _sb.Append("\\f"); continue;
                    case '\b': _sb.Append("\\b"); continue;
                    case '"':
                    case '\\': _sb.Append('\\').Append(c); continue;
                }
                if (c >= 32 && c <= 126) _sb.Append(c);
                else _sb.Append("\\u").Append(((int)c).ToString("X4"));
            }
            _sb.Append('"');
        }

        public override string ToString() { return _sb.ToString(); }
    }
}
