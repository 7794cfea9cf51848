using System.Collections.Generic;
using System.Data;

namespace TORVIRIA.Modules.Printing.Internal
{
    /// <summary>
    /// Describes a table to print: its title and footer annotations, its column widths, its overall
    /// style and the source DataTable.
    /// </summary>
    public class TableDescription
    {
        /// <summary>
        /// Der Titel der Tabelle
        /// </summary>
        public TableAnnotation Title { get; set; }

        /// <summary>
        /// Seiten-Footer
        /// </summary>
        public TableAnnotation Footer { get; set; }

        /// <summary>
        /// List containing all the definitions for the table columns
        /// </summary>
        public List<TableColumnDefinition> ColumnDescriptions { get; internal set; }

        /// <summary>
        /// Style der gesamten Tablle
        /// </summary>
        public TableCellStyle TableStyle { get; set; }

        /// <summary>
        /// The Datasource containing the table data.
        /// </summary>
        public DataTable DataContext { get; internal set; }

        /// <summary>
        /// Initializes a default and empty tableDescription.
        /// </summary>
        public TableDescription(DataTable _dataSource)
        {
            // The column list always starts empty and non-null; the data source is stored as given
            // and may be null.
            ColumnDescriptions = new List<TableColumnDefinition>();
            DataContext = _dataSource;
        }
    }
}
