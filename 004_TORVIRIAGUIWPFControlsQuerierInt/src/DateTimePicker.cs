using System.Globalization;
using System.Windows.Controls;

namespace TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls
{
    /// <summary>
    /// Datumsauswahl, deren Text das gewählte Datum im angegebenen Format liefert.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        private string Format;

        /// <param name="_Format">Format of Text, e.g. "dd.MM.yyyy", "yyMMdd" or "yyyyMMdd".</param>
        public DateTimePicker(string _Format)
        {
            Format = _Format;
        }

        /// <summary>
        /// The picked date in the format; empty when no date is picked.
        /// </summary>
        public new string Text
        {
            get { return this.SelectedDate.HasValue ? this.SelectedDate.Value.ToString(Format, CultureInfo.InvariantCulture) : string.Empty; }
        }
    }
}
