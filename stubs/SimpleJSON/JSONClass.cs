// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON object; keys keep their insertion order and can also be read by position.</summary>
    public class JSONClass : JSONNode
    {
        private readonly List<string> m_Keys = new List<string>();
        private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode n;
                if (aKey != null && m_Dict.TryGetValue(aKey, out n))
                {
                    return n;
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Out of range reads as a placeholder equal to null; SimpleJSON returns null
                // itself.
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                {
                    return new JSONLazyCreator(this, null);
                }
                return m_Dict[m_Keys[aIndex]];
            }
            set
            {
                // Out of range appends under a generated key; SimpleJSON ignores this.
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                {
                    Add(null, value);
                }
                else
                {
                    m_Dict[m_Keys[aIndex]] = value ?? JSONData.MakeNull();
                }
            }
        }

        public override int Count
        {
            get { return m_Keys.Count; }
        }

        /// <summary>Sets the key (replacing its value in place); a null key gets a fresh unique name.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if ((object)aItem == null)
            {
                aItem = JSONData.MakeNull();
            }
            // A null key gets the first free number from the key count up (two keys give "2");
            // SimpleJSON uses a new GUID instead.
            if (aKey == null)
            {
                int n = m_Keys.Count;
                aKey = n.ToString(System.Globalization.CultureInfo.InvariantCulture);
                while (m_Dict.ContainsKey(aKey))
                {
                    n++;
                    aKey = n.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            if (!m_Dict.ContainsKey(aKey))
            {
                m_Keys.Add(aKey);
            }
            m_Dict[aKey] = aItem;
        }

        internal override void Write(StringBuilder sb, string prefix, int depth)
        {
            sb.Append('{');
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                if (prefix != null)
                {
                    NewLine(sb, prefix, depth + 1);
                }
                WriteString(sb, m_Keys[i]);
                sb.Append(prefix != null ? ": " : ":");
                m_Dict[m_Keys[i]].Write(sb, prefix, depth + 1);
            }
            if (prefix != null && m_Keys.Count > 0)
            {
                NewLine(sb, prefix, depth);
            }
            sb.Append('}');
        }
    }
}
