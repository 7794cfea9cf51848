using System;
using System.Collections.Generic;
using System.Windows;

namespace TORVIRIA.Modules.Printing.Internal
{
    /// <summary>
    /// Maps column index to a WPF GridLength, sorted by index; adding an index that already exists
    /// throws.
    /// </summary>
    public class TableColumnDefinitions : SortedList<long, GridLength>
    {
        /// <summary>
        /// Adds the width definition with the given ColumnID, so that it looks likes this: 30, 70 or 70, 30
        /// </summary>
        /// <param name="ColumnID"></param>
        /// <param name="Value"></param>
        /// <param name="Type"></param>
        public void Add(long ColumnID, double Value, WidthType Type)
        {
            // Percent becomes a star length, so widths 30 and 70 are shared in proportion to each
            // other rather than being literal percentages.
            base.Add(ColumnID,new GridLength(Value,(WidthType.Percent == Type) ? GridUnitType.Star : GridUnitType.Pixel));
        }

        public enum WidthType : int
        {
            Percent, Pixel
        }
    }
}
