using System.Collections.Generic;

namespace TORVIRIA.Data
{
    /// <summary>
    /// Describes Search Criteria for a OleDbView
    /// </summary>
    public class ColumnSearchCriteria : SortedList<string, object>
    {
        /// <summary>
        /// Adds a search value for the given column name.
        /// </summary>
        public void Add(string ColumnName, object SearchValue)
        {
            // SortedList rejects a duplicate column name with an exception, so each column can
            // hold only one search value.
            base.Add(ColumnName, SearchValue);
        }

    }
}
