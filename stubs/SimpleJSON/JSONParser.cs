// Stand-in for SimpleJSON (SimpleJSON), written for this game's calls.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A small recursive-descent JSON reader. Empty text gives null; broken text throws. A bare
    /// word that is not true/false/null or a number is taken as text, as lenient readers do.
    /// </summary>
    internal sealed class JSONParser
    {
        private readonly string m_Text;
        private int m_Pos;

        private JSONParser(string text)
        {
            m_Text = text;
        }

        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            JSONParser p = new JSONParser(text);
            p.SkipSpace();
            JSONNode node = p.ReadValue();
            p.SkipSpace();
            if (p.m_Pos < p.m_Text.Length)
            {
                throw p.Error("unexpected text after the value");
            }
            return node;
        }

        private Exception Error(string what)
        {
            return new Exception("JSON Parse: " + what + " at position " + m_Pos);
        }

        private void SkipSpace()
        {
            while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
            {
                m_Pos++;
            }
        }

        private char Peek()
        {
            if (m_Pos >= m_Text.Length)
            {
                throw Error("unexpected end");
            }
            return m_Text[m_Pos];
        }

        private void Expect(char c)
        {
            SkipSpace();
            if (Peek() != c)
            {
                throw Error("expected '" + c + "'");
            }
            m_Pos++;
        }

        private JSONNode ReadValue()
        {
            SkipSpace();
            char c = Peek();
            if (c == '{')
            {
                return ReadObject();
            }
            if (c == '[')
            {
                return ReadArray();
            }
            if (c == '"' || c == '\'')
            {
                return new JSONData(ReadString());
            }
            return ReadBare();
        }

        private JSONNode ReadObject()
        {
            JSONClass obj = new JSONClass();
            m_Pos++;
            SkipSpace();
            if (Peek() == '}')
            {
                m_Pos++;
                return obj;
            }
            while (true)
            {
                SkipSpace();
                char c = Peek();
                string key = (c == '"' || c == '\'') ? ReadString() : ReadBareWord();
                Expect(':');
                obj.Add(key, ReadValue());
                SkipSpace();
                c = Peek();
                m_Pos++;
                if (c == '}')
                {
                    return obj;
                }
                if (c != ',')
                {
                    throw Error("expected ',' or '}'");
                }
            }
        }

        private JSONNode ReadArray()
        {
            JSONArray arr = new JSONArray();
            m_Pos++;
            SkipSpace();
            if (Peek() == ']')
            {
                m_Pos++;
                return arr;
            }
            while (true)
            {
                arr.Add(ReadValue());
                SkipSpace();
                char c = Peek();
                m_Pos++;
                if (c == ']')
                {
                    return arr;
                }
                if (c != ',')
                {
                    throw Error("expected ',' or ']'");
                }
            }
        }

        private string ReadString()
        {
            char quote = m_Text[m_Pos++];
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                char c = Peek();
                m_Pos++;
                if (c == quote)
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = Peek();
                m_Pos++;
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (m_Pos + 4 > m_Text.Length)
                        {
                            throw Error("short \\u escape");
                        }
                        sb.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        m_Pos += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
        }

        private string ReadBareWord()
        {
            int start = m_Pos;
            while (m_Pos < m_Text.Length)
            {
                char c = m_Text[m_Pos];
                if (c == ',' || c == '}' || c == ']' || c == ':' || char.IsWhiteSpace(c))
                {
                    break;
                }
                m_Pos++;
            }
            if (m_Pos == start)
            {
                throw Error("unexpected '" + Peek() + "'");
            }
            return m_Text.Substring(start, m_Pos - start);
        }

        private JSONNode ReadBare()
        {
            string word = ReadBareWord();
            if (word == "true" || word == "false")
            {
                return JSONData.FromBool(word == "true");
            }
            if (word == "null")
            {
                return JSONData.MakeNull();
            }
            double d;
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && double.IsFinite(d))
            {
                return JSONData.FromNumber(word);
            }
            return new JSONData(word);
        }
    }
}
