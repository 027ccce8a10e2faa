// Stand-in for the Wenzil console (Wenzil.Console), written for this game's calls.
using System;
using System.Collections.Generic;

namespace Wenzil.Console
{
    /// <summary>
    /// The registry of console commands. Names are kept upper-case and looked up upper-case, so a
    /// typed command matches whatever its case; registering a name again replaces it.
    /// </summary>
    public static class ConsoleCommandsDatabase
    {
        public static readonly Dictionary<string, ConsoleCommand> database = new Dictionary<string, ConsoleCommand>();

        public static void RegisterCommand(string command, string description, string usage, ConsoleCommandCallback callback)
        {
            string key = Normalize(command);
            database[key] = new ConsoleCommand(key, description, usage, callback);
        }

        public static bool TryGetCommand(string command, out ConsoleCommand result)
        {
            return database.TryGetValue(Normalize(command), out result);
        }

        public static ConsoleCommand GetCommand(string command)
        {
            ConsoleCommand result;
            if (!TryGetCommand(command, out result))
            {
                throw new NoSuchCommandException("Command " + Normalize(command) + " not found.", command);
            }
            return result;
        }

        /// <summary>Runs the command and returns its callback's reply.</summary>
        public static string ExecuteCommand(string command, params string[] args)
        {
            ConsoleCommand c = GetCommand(command);
            return c.callback == null ? null : c.callback(args ?? new string[0]);
        }

        private static string Normalize(string command)
        {
            return (command ?? string.Empty).ToUpperInvariant();
        }
    }

    public class NoSuchCommandException : Exception
    {
        public string command;

        public NoSuchCommandException(string message, string command) : base(message)
        {
            this.command = command;
        }
    }
}
