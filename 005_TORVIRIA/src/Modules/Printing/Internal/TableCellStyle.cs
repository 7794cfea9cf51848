/*
 * Groups the WPF layout and text settings for a table cell. Nothing is set by default, so both
 * brushes and FontFamily start null and FontSize starts at 0.
 */
using System.Windows;
using System.Windows.Media;

namespace TORVIRIA.Modules.Printing.Internal
{
    public class TableCellStyle
    {
        public Thickness Margin { get; set; }
        public Thickness Padding { get; set; }
        public Thickness BorderThickness { get; set; }
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontFamily FontFamily { get; set; }
        public System.Windows.TextAlignment TextAlignment { get; set; }
    }
}
