// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every JSON value. Reading a missing key or index gives a placeholder that compares
    /// equal to null and turns into a real node (object, array or value) once something is
    /// assigned through it.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            Add(null, aItem);
        }

        /// <summary>True for a JSON null and for a placeholder of a missing key.</summary>
        internal virtual bool IsNullLike
        {
            get { return false; }
        }

        public virtual int AsInt
        {
            get
            {
                string s = Value;
                int i;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                double d;
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return (int)d;
                }
                return 0;
            }
            set { SetNumber(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public virtual float AsFloat
        {
            get
            {
                float f;
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
            }
            set { SetNumber(float.IsFinite(value) ? value.ToString("R", CultureInfo.InvariantCulture) : null, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public virtual bool AsBool
        {
            get
            {
                string s = Value;
                bool b;
                if (bool.TryParse(s, out b))
                {
                    return b;
                }
                return !string.IsNullOrEmpty(s);
            }
            set { Assign(JSONData.FromBool(value)); }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        // Number setters: a value node takes the number in place, a placeholder creates one.
        // Non-finite numbers have no JSON form and are kept as text.
        private void SetNumber(string text)
        {
            SetNumber(text, text);
        }

        private void SetNumber(string numberText, string fallbackText)
        {
            JSONData data = numberText != null ? JSONData.FromNumber(numberText) : new JSONData(fallbackText);
            Assign(data);
        }

        /// <summary>Takes the contents of a value node (in place) or creates it (placeholder).</summary>
        internal virtual void Assign(JSONData data)
        {
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? null : new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (object)d == null || d.IsNullLike ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = (object)a == null || a.IsNullLike;
            JSONNode bn = b as JSONNode;
            bool bNull = b == null || ((object)bn != null && bn.IsNullLike);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Compact JSON text.</summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, null, 0);
            return sb.ToString();
        }

        /// <summary>Indented JSON text, every line starting with aPrefix.</summary>
        public virtual string ToString(string aPrefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(aPrefix ?? string.Empty);
            Write(sb, aPrefix ?? string.Empty, 0);
            return sb.ToString();
        }

        /// <summary>Writes this node; prefix null means compact output.</summary>
        internal abstract void Write(StringBuilder sb, string prefix, int depth);

        internal static void NewLine(StringBuilder sb, string prefix, int depth)
        {
            sb.Append('\n');
            sb.Append(prefix);
            for (int i = 0; i < depth; i++)
            {
                sb.Append("    ");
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
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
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

    /// <summary>Entry point used by the callers: JSON.Parse(text).</summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONParser.Parse(aJSON);
        }
    }
}
