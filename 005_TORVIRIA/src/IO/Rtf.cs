using System;
using System.Data;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Helperclass to convert some structures to RichTextBoxFormatString.
    /// </summary>
    public class Rtf
    {
        private enum BorderTypes
        {
            SingleBorder, DottedBorder, DoubleBorder, DashedBorder, None
        }
        
        private static int ConvertCmToTwips(double cm) => (int)Math.Floor( cm * 1440 / 2.54 );

        /// <summary>
        /// Each column gets the same width.
        /// </summary>
        private const double CellWidthCm = 3;
        
        /// <summary>
        /// Wraps the body in the RTF document group. The closing brace pairs with the opening
        /// "{\rtf1", so the body must keep its own braces balanced.
        /// </summary>
        private static string RtfHeaderFooter(string Content) => "{\\rtf1\\ansi\\deff0\r\n" + Content + "}" ;

        private static string RtfBorderType(BorderTypes Border)
        {
            switch (Border)
            {
                case BorderTypes.SingleBorder:
                    return "\r\n\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs";
                case BorderTypes.DashedBorder:
                    return "\r\n\\clbrdrt\\brdrdash\\clbrdrl\\brdrdash\\clbrdrb\\brdrdash\\clbrdrr\\brdrdash";
                case BorderTypes.DottedBorder:
                    return "\r\n\\clbrdrt\\brdrdot\\clbrdrl\\brdrdot\\clbrdrb\\brdrdot\\clbrdrr\\brdrdot";
                case BorderTypes.DoubleBorder:
                    return "\r\n\\clbrdrt\\brdrdb\\clbrdrl\\brdrdb\\clbrdrb\\brdrdb\\clbrdrr\\brdrdb";
                default:
                    return string.Empty;
            }
        }

        private static string RtfTableRow(string Content, int CellCount, BorderTypes Border = BorderTypes.None)
        {
            // \trowd resets row properties and \row ends the row, so every cell of a row must sit
            // between them. Each cell needs its border and its right edge (\cellx) first.
            string CellDefinitions = string.Empty;
            for (int Cell = 1; Cell <= CellCount; Cell++)
            {
                CellDefinitions += RtfBorderType(Border) + "\\cellx" + ConvertCmToTwips(CellWidthCm * Cell);
            }
            return "\r\n\\trowd\\trgaph144" + CellDefinitions + Content + "\r\n\\row" ;
        }

        private static string RtfCell(string Content, string Format = "")
        {
            // The space after Format ends any control word, so cell text that starts with a letter
            // is not read as part of it.
            // Backslashes and braces in the text are escaped, so they are not read as control words or groups.
            return "\r\n\\intbl" + Format + " " + Content.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}") + "\\cell\\pard" ;
        }
        
        /// <summary>
        /// Writes one header row from the column captions, then one row per data row in table
        /// order. A table with no rows yields just the header row.
        /// </summary>
        public static string ConvertTableToRtf(DataTable Table)
        {
            string RawReturn = string.Empty;
            string RawHeader = string.Empty;

            foreach( DataColumn Col in Table.Columns)
            {
                RawHeader += RtfCell(Col.Caption, "\\b");
            }

            RawReturn += RtfTableRow(RawHeader, Table.Columns.Count, BorderTypes.SingleBorder);
                
            foreach(DataRow Row in Table.Rows)
            {
                string RowContent = string.Empty;

                foreach (DataColumn Col in Table.Columns)
                {
                    // DBNull values become empty cells, because DBNull.ToString() returns an empty
                    // string.
                    // \b0 ends the header's bold, which would otherwise carry on into the data.
                    RowContent += RtfCell(Row[Col].ToString(), "\\b0");
                }

                RawReturn += RtfTableRow(RowContent, Table.Columns.Count, BorderTypes.SingleBorder);
            }

            return RtfHeaderFooter(RawReturn);
        }
    }
}
