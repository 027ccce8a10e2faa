// Stand-in for RAIN AI (RAIN.Representation), written for this game's calls.
using System;
using System.Globalization;
using RAIN.Memory;
using UnityEngine;

namespace RAIN.Representation
{
    /// <summary>
    /// An expression typed into a behaviour-tree node, evaluated against working memory. It takes
    /// numbers, quoted strings, true/false, working-memory variable names, + - * / with
    /// parentheses and unary minus; Vector3 values add, subtract and scale. A missing variable, an
    /// empty or malformed expression, or a result of another type evaluates to the type's default.
    /// </summary>
    public class Expression
    {
        private string text;
        private int pos;
        private RAINMemory memory;

        public string ExpressionAsEntered { get; set; } = string.Empty;

        public T Evaluate<T>(float deltaTime, RAINMemory workingMemory)
        {
            object value = Evaluate(deltaTime, workingMemory);
            if (value is T)
            {
                return (T)value;
            }
            if (value is double && (typeof(T) == typeof(float) || typeof(T) == typeof(int) || typeof(T) == typeof(double)))
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            if (value != null && typeof(T) == typeof(string))
            {
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return default(T);
        }

        public object Evaluate(float deltaTime, RAINMemory workingMemory)
        {
            text = ExpressionAsEntered ?? string.Empty;
            pos = 0;
            memory = workingMemory;
            try
            {
                SkipSpaces();
                if (pos >= text.Length)
                {
                    return null;
                }
                object value = ParseSum();
                SkipSpaces();
                return pos == text.Length ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
            finally
            {
                memory = null;
            }
        }

        private object ParseSum()
        {
            object left = ParseProduct();
            while (true)
            {
                SkipSpaces();
                if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                {
                    char op = text[pos++];
                    left = Combine(left, op, ParseProduct());
                }
                else
                {
                    return left;
                }
            }
        }

        private object ParseProduct()
        {
            object left = ParseUnary();
            while (true)
            {
                SkipSpaces();
                if (pos < text.Length && (text[pos] == '*' || text[pos] == '/'))
                {
                    char op = text[pos++];
                    left = Combine(left, op, ParseUnary());
                }
                else
                {
                    return left;
                }
            }
        }

        private object ParseUnary()
        {
            SkipSpaces();
            if (pos < text.Length && text[pos] == '-')
            {
                pos++;
                return Combine(-1.0, '*', ParseUnary());
            }
            return ParseAtom();
        }

        private object ParseAtom()
        {
            SkipSpaces();
            if (pos >= text.Length)
            {
                throw new FormatException();
            }
            char c = text[pos];
            if (c == '(')
            {
                pos++;
                object inner = ParseSum();
                SkipSpaces();
                Expect(')');
                return inner;
            }
            if (c == '"' || c == '\'')
            {
                int end = text.IndexOf(c, pos + 1);
                if (end < 0)
                {
                    throw new FormatException();
                }
                string s = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return s;
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                {
                    pos++;
                }
                if (pos < text.Length && (text[pos] == 'f' || text[pos] == 'F'))
                {
                    pos++;
                    return double.Parse(text.Substring(start, pos - 1 - start), CultureInfo.InvariantCulture);
                }
                return double.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
            }
            if (char.IsLetter(c) || c == '_')
            {
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
                {
                    pos++;
                }
                string name = text.Substring(start, pos - start);
                if (name == "true")
                {
                    return true;
                }
                if (name == "false")
                {
                    return false;
                }
                return memory != null ? Normalize(memory.GetItem(name)) : null;
            }
            throw new FormatException();
        }

        private static object Normalize(object value)
        {
            if (RAINMemory.IsNumber(value))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static object Combine(object left, char op, object right)
        {
            if (left is double && right is double)
            {
                double a = (double)left;
                double b = (double)right;
                switch (op)
                {
                    case '+': return a + b;
                    case '-': return a - b;
                    case '*': return a * b;
                    default: return a / b;
                }
            }
            if (left is Vector3 && right is Vector3)
            {
                if (op == '+')
                {
                    return (Vector3)left + (Vector3)right;
                }
                if (op == '-')
                {
                    return (Vector3)left - (Vector3)right;
                }
            }
            if (left is Vector3 && right is double)
            {
                if (op == '*')
                {
                    return (Vector3)left * (float)(double)right;
                }
                if (op == '/')
                {
                    return (Vector3)left / (float)(double)right;
                }
            }
            if (left is double && right is Vector3 && op == '*')
            {
                return (float)(double)left * (Vector3)right;
            }
            if (op == '+' && (left is string || right is string))
            {
                return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
            }
            throw new FormatException();
        }

        private void Expect(char c)
        {
            if (pos >= text.Length || text[pos] != c)
            {
                throw new FormatException();
            }
            pos++;
        }

        private void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }
    }
}
