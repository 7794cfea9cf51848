using System;
using System.Collections.Generic;
using System.Linq;

namespace TORVIRIA.Modules.CommandLine
{
    /// <summary>
    /// Die Schalter der Kommandozeile: "/Schalter Wert" oder "-Schalter Wert".
    /// </summary>
    public class Arguments
    {
        private Dictionary<string, string> Switches = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the command line of the running process, without the program itself.
        /// </summary>
        public Arguments()
            : this(Environment.GetCommandLineArgs().Skip(1).ToArray())
        {
        }

        /// <summary>
        /// A switch starts with / or -; its value is the next token unless that token is a switch
        /// itself, else the value is empty. Tokens that belong to no switch are ignored.
        /// </summary>
        public Arguments(string[] Args)
        {
            for (int i = 0; i < Args.Length; i++)
            {
                if (!IsSwitch(Args[i]))
                    continue;
                bool HasValue = i + 1 < Args.Length && !IsSwitch(Args[i + 1]);
                Switches[Args[i].Substring(1)] = HasValue ? Args[++i] : string.Empty;
            }
        }

        private static bool IsSwitch(string Token)
        {
            return Token.Length > 1 && (Token[0] == '/' || Token[0] == '-');
        }

        /// <summary>
        /// The key may be written with or without its leading / or -.
        /// </summary>
        private static string ToKey(string Key)
        {
            return IsSwitch(Key) ? Key.Substring(1) : Key;
        }

        public bool IsSet(string Key)
        {
            return Switches.ContainsKey(ToKey(Key));
        }

        /// <summary>
        /// The value of the switch, empty for a switch without value, null for one that is not set.
        /// </summary>
        public string this[string Key]
        {
            get
            {
                string Value;
                return Switches.TryGetValue(ToKey(Key), out Value) ? Value : null;
            }
        }
    }
}
