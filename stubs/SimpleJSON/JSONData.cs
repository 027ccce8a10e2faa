// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A single value: text, number, true/false or null. The value is kept as text, and the kind
    /// decides how it is written (numbers and booleans without quotes).
    /// </summary>
    public class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Bool,
            Null
        }

        private string m_Data;
        private Kind m_Kind;

        public JSONData(string aData)
        {
            m_Data = aData ?? string.Empty;
            m_Kind = Kind.String;
        }

        internal JSONData(string aData, Kind kind)
        {
            m_Data = aData;
            m_Kind = kind;
        }

        internal static JSONData FromNumber(string text)
        {
            return new JSONData(text, Kind.Number);
        }

        internal static JSONData FromBool(bool b)
        {
            return new JSONData(b ? "true" : "false", Kind.Bool);
        }

        internal static JSONData MakeNull()
        {
            return new JSONData("null", Kind.Null);
        }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value ?? string.Empty;
                m_Kind = Kind.String;
            }
        }

        internal override bool IsNullLike
        {
            get { return m_Kind == Kind.Null; }
        }

        internal override void Assign(JSONData data)
        {
            m_Data = data.m_Data;
            m_Kind = data.m_Kind;
        }

        internal override void Write(StringBuilder sb, string prefix, int depth)
        {
            if (m_Kind == Kind.String)
            {
                WriteString(sb, m_Data);
            }
            else
            {
                sb.Append(m_Data);
            }
        }
    }
}
