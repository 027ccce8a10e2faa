// Stand-in for the Wenzil console (Wenzil.Console), written for this game's calls.
using System;
using System.Collections.Generic;
using System.Text;

namespace Wenzil.Console
{
    /// <summary>
    /// The console's log and command runner. Every line logged is kept (in order) and raised
    /// through OnConsoleLog for whatever shows the console.
    /// </summary>
    public static class Console
    {
        private static readonly List<string> lines = new List<string>();

        public static event Action<string> OnConsoleLog;

        /// <summary>Every line logged so far, oldest first.</summary>
        public static IList<string> Lines
        {
            get { return lines.AsReadOnly(); }
        }

        public static void Log(string message)
        {
            lines.Add(message);
            Action<string> handler = OnConsoleLog;
            if (handler != null)
            {
                handler(message);
            }
        }

        public static string ExecuteCommand(string command, params string[] args)
        {
            return ConsoleCommandsDatabase.ExecuteCommand(command, args);
        }

        /// <summary>
        /// Runs a typed line: the first word is the command, the rest its arguments (a quoted
        /// argument keeps its spaces). The line and the reply are logged; an unknown command logs an
        /// error line. Returns the reply, or null when nothing ran.
        /// </summary>
        public static string ExecuteLine(string line)
        {
            List<string> parts = SplitLine(line);
            if (parts.Count == 0)
            {
                return null;
            }
            Log("> " + line.Trim());
            string command = parts[0];
            string[] args = parts.GetRange(1, parts.Count - 1).ToArray();
            ConsoleCommand found;
            if (!ConsoleCommandsDatabase.TryGetCommand(command, out found))
            {
                Log("Command " + command.ToUpperInvariant() + " not found.");
                return null;
            }
            string reply;
            try
            {
                reply = ExecuteCommand(command, args);
            }
            catch (Exception e)
            {
                Log("Error running " + command.ToUpperInvariant() + ": " + e.Message);
                UnityEngine.Debug.LogError(e.ToString());
                return null;
            }
            if (!string.IsNullOrEmpty(reply))
            {
                Log(reply);
            }
            return reply;
        }

        /// <summary>Splits on white space; "double quotes" keep an argument together.</summary>
        public static List<string> SplitLine(string line)
        {
            List<string> parts = new List<string>();
            if (line == null)
            {
                return parts;
            }
            StringBuilder current = new StringBuilder();
            bool inPart = false;
            char quote = '\0';
            foreach (char c in line)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quote = c;
                    inPart = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (inPart)
                    {
                        parts.Add(current.ToString());
                        current.Clear();
                        inPart = false;
                    }
                }
                else
                {
                    current.Append(c);
                    inPart = true;
                }
            }
            if (inPart)
            {
                parts.Add(current.ToString());
            }
            return parts;
        }
    }
}
