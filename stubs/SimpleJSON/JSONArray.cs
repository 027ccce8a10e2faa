// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON array. Assigning at an index past the end appends.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    return new JSONLazyCreator(this, null);
                }
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    Add(value);
                }
                else
                {
                    m_List[aIndex] = (object)value == null ? JSONData.MakeNull() : value;
                }
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        /// <summary>Appends; the key is ignored in an array.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add((object)aItem == null ? JSONData.MakeNull() : aItem);
        }

        internal override void Write(StringBuilder sb, string prefix, int depth)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                if (prefix != null)
                {
                    NewLine(sb, prefix, depth + 1);
                }
                m_List[i].Write(sb, prefix, depth + 1);
            }
            if (prefix != null && m_List.Count > 0)
            {
                NewLine(sb, prefix, depth);
            }
            sb.Append(']');
        }
    }
}
