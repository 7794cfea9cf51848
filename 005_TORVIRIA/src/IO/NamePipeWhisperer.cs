using System;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Interne XML Klasse für Umleitung auf spezifischen Block im Empfänger
    /// </summary>
    public class NamePipeWhisperXmlItem
    {
        public NamePipeWhisperXmlItem()
        {
        }

        /// <summary>
        /// Empfangsblock
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Parameterzeichenkette für den Empfängerblock
        /// </summary>
        public string Parameters { get; set; }
    }

    /// <summary>
    /// EventArgs für einen String-Flüster-Empfang
    /// </summary>
    public class NamePipeWhisperEventArgs : EventArgs
    {
        /// <summary>
        /// Zielblock
        /// </summary>
        public string Target { get; internal set; }

        /// <summary>
        /// Parameter für Zielblock
        /// </summary>
        public string Parameters { get; internal set; }

        /// <summary>
        /// Erzeugt einen neuen EventArgs
        /// </summary>
        /// <param name="target">Zielblock</param>
        /// <param name="parameters">Parameter für Zielblock</param>
        public NamePipeWhisperEventArgs(string target, string parameters)
        {
            Target = target;
            Parameters = parameters;
        }
    }
}
