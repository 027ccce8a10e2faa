// Stand-in for the Wenzil console (Wenzil.Console), written for this game's calls.
namespace Wenzil.Console
{
    /// <summary>A command handler: takes the typed arguments, returns the reply to print.</summary>
    public delegate string ConsoleCommandCallback(params string[] args);

    /// <summary>One registered command.</summary>
    public struct ConsoleCommand
    {
        public string name;
        public string description;
        public string usage;
        public ConsoleCommandCallback callback;

        public ConsoleCommand(string name, string description, string usage, ConsoleCommandCallback callback)
        {
            this.name = name;
            this.description = description;
            this.usage = usage;
            this.callback = callback;
        }
    }
}
