// Stand-in for the Wenzil console (Wenzil.Console), written for this game's calls.
using System;
using UnityEngine;

namespace Wenzil.Console
{
    /// <summary>
    /// The console object in the scene: opens and closes with the toggle key (or Toggle), and runs
    /// the lines submitted from its input field.
    /// </summary>
    public class ConsoleController : MonoBehaviour
    {
        public KeyCode toggleKey = KeyCode.BackQuote;

        /// <summary>Raised with the new open state on every toggle.</summary>
        public event Action<bool> onToggleConsole;

        public bool isConsoleOpen { get; private set; }

        void Update()
        {
            if (Input.GetKeyDown(toggleKey))
            {
                Toggle();
            }
        }

        public void Toggle()
        {
            isConsoleOpen = !isConsoleOpen;
            Action<bool> handler = onToggleConsole;
            if (handler != null)
            {
                handler(isConsoleOpen);
            }
        }

        /// <summary>The input field's submit: runs the typed line and returns the reply.</summary>
        public string SubmitCommand(string line)
        {
            return Console.ExecuteLine(line);
        }
    }
}
