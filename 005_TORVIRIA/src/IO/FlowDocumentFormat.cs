/*
 * Renders a DataTable as a printable WPF FlowDocument. Each DataColumn becomes one table column,
 * and a bold gray header row shows the column captions. One row follows per DataRow, showing each
 * value's ToString text. Page geometry is given in centimetres and converted to WPF units by
 * CmToFlowDocumentWidth.
 */
using System.Data;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TORVIRIA.IO
{
    public static class FlowDocumentFormat
    {
        public static double CmToFlowDocumentWidth(double cm)
        {
            // WPF units are 1/96 inch and an inch is 2.54 cm; example: 19 cm gives 19 * 96 / 2.54
            // ≈ 718.1 units, and 1 cm ≈ 37.8.
            return cm * 96.0 / 2.54;
        }

        public static FlowDocument ConvertTableToFlowDocument(System.Data.DataTable Table)
        {
            FlowDocument doc = new FlowDocument() { PageWidth = CmToFlowDocumentWidth(19.0), PagePadding = new Thickness(CmToFlowDocumentWidth(1.0)), ColumnWidth = CmToFlowDocumentWidth(19.0) };

            // The table draws only its top and left edges and every cell only its right and
            // bottom, so together they form a single-line grid; CellSpacing 0 keeps the lines
            // touching.
            Table dtable = new Table() { BorderBrush = new SolidColorBrush(Colors.Gray), BorderThickness = new Thickness(1, 1, 0, 0), CellSpacing = 0 };
            doc.Blocks.Add(dtable);

            // Create Columns
            foreach (DataColumn AnyColumn in Table.Columns)
            {
                dtable.Columns.Add(new TableColumn());
            }

            // Create and add an empty TableRowGroup to hold the table's Rows.
            TableRowGroup rowGroup = new TableRowGroup();
            dtable.RowGroups.Add(rowGroup);

            // Add the first (title) row.
            TableRow HeaderRow = new TableRow();
            rowGroup.Rows.Add(HeaderRow);

            // Table Headers

            foreach (DataColumn DCol in Table.Columns)
            {
                HeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(DCol.Caption))) { BorderBrush = new SolidColorBrush(Colors.Gray), BorderThickness = new Thickness(0, 0, 1, 1), Background = new SolidColorBrush(Colors.LightGray), FontWeight = FontWeights.Bold, Padding = new Thickness(10, 2, 10, 2) });
            }

            // Data rows

            foreach (DataRow ARow in Table.Rows)
            {
                // The HeaderRow variable is reused here for each data row.
                HeaderRow = new TableRow();
                rowGroup.Rows.Add(HeaderRow);

                foreach (DataColumn Dcol in Table.Columns)
                {
                    // DBNull values render as empty text, since DBNull.ToString returns an empty
                    // string.
                    HeaderRow.Cells.Add(new TableCell(new Paragraph(new Run(ARow[Dcol].ToString()))) { BorderBrush = new SolidColorBrush(Colors.Gray), BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(10, 2, 10, 2) });
                }
            }

            return doc;
        }
    }
}
