/*
 * Creates a ProcessActivityWindow, calls its Start with the given text and, in one overload, a
 * minimum and maximum, then returns the started window.
 */
using System.Windows.Forms;

namespace TORVIRIA.GUI.WinForms
{
    /// <summary>
    /// Contains some helping methods for the WinForms-Gui.
    /// </summary>
    public static class Helper
    {
        public static ProcessActivityWindow NewProcessWindow(string ProcessInfo, int Minimum, int Maximum)
        {
            ProcessActivityWindow w = new ProcessActivityWindow();
            w.Start(ProcessInfo, Minimum, Maximum);
            return w;
        }

        /// <summary>
        /// Start gets only the text, with no range values.
        /// </summary>
        public static ProcessActivityWindow NewProcessWindow(string ProcessInfo)
        {
            ProcessActivityWindow w = new ProcessActivityWindow();
            w.Start(ProcessInfo);
            return w;
        }
    }
}
