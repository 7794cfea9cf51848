/*
 * Describes one column's width by index, amount and unit. TableColumnDefinitions.Add turns Percent
 * into a star length and Pixel into a pixel length.
 */
using System;
using static TORVIRIA.Modules.Printing.Internal.TableColumnDefinitions;

namespace TORVIRIA.Modules.Printing.Internal
{
    public class TableColumnDefinition
    {
        public TableColumnDefinition()
        {

        }

        public TableColumnDefinition(long _ColumnID, double _Value, WidthType _Type)
        {
            ColumnID = _ColumnID;
            Value = _Value;
            Type = _Type;
        }
        public long ColumnID { get; set; }
        public double Value { get; set; }
        public WidthType Type { get; set; }
    }
}
