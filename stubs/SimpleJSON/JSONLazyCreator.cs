// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// What a missing key or index reads as: equal to null, empty, zero. Assigning through it
    /// creates the node it stands for (an object for a string key, an array for an index, a value
    /// for Value/AsInt/...) and adds that node to its parent, which may itself be a placeholder.
    /// </summary>
    internal sealed class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;
        private JSONNode m_Created;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        private void Set(JSONNode node)
        {
            m_Created = node;
            if (m_Key == null)
            {
                m_Parent.Add(node);
            }
            else
            {
                m_Parent.Add(m_Key, node);
            }
        }

        private JSONClass MakeObject()
        {
            if ((object)m_Created == null)
            {
                Set(new JSONClass());
            }
            return m_Created as JSONClass;
        }

        private JSONArray MakeArray()
        {
            if ((object)m_Created == null)
            {
                Set(new JSONArray());
            }
            return m_Created as JSONArray;
        }

        public override JSONNode this[string aKey]
        {
            get { return (object)m_Created != null ? m_Created[aKey] : new JSONLazyCreator(this, aKey); }
            set
            {
                JSONNode target = (object)m_Created != null ? m_Created : MakeObject();
                target[aKey] = value;
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return (object)m_Created != null ? m_Created[aIndex] : new JSONLazyCreator(this, null); }
            set
            {
                JSONNode target = (object)m_Created != null ? m_Created : MakeArray();
                target[aIndex] = value;
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if ((object)m_Created != null)
            {
                m_Created.Add(aKey, aItem);
            }
            else if (aKey == null)
            {
                MakeArray().Add(null, aItem);
            }
            else
            {
                MakeObject().Add(aKey, aItem);
            }
        }

        public override string Value
        {
            get { return (object)m_Created != null ? m_Created.Value : string.Empty; }
            set
            {
                if ((object)m_Created != null)
                {
                    m_Created.Value = value;
                }
                else
                {
                    Set(new JSONData(value));
                }
            }
        }

        public override int Count
        {
            get { return (object)m_Created != null ? m_Created.Count : 0; }
        }

        internal override bool IsNullLike
        {
            get { return (object)m_Created == null || m_Created.IsNullLike; }
        }

        internal override void Assign(JSONData data)
        {
            if ((object)m_Created != null)
            {
                m_Created.Assign(data);
            }
            else
            {
                Set(data);
            }
        }

        /// <summary>Reading AsArray through a missing key gives a new empty array stored there.</summary>
        public override JSONArray AsArray
        {
            get { return (object)m_Created != null ? m_Created.AsArray : MakeArray(); }
        }

        internal override void Write(StringBuilder sb, string prefix, int depth)
        {
            if ((object)m_Created != null)
            {
                m_Created.Write(sb, prefix, depth);
            }
            else
            {
                sb.Append("null");
            }
        }
    }
}
