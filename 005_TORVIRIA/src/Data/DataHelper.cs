using System;
using System.Data;
using System.Data.SqlClient;

namespace TORVIRIA.Data
{
    public class DataHelper
    {
        /// <summary>
        /// Performs a very specialized SQL-Query, that will return a SqlDataTable based on the query. There must be a column named 'ID' in the Query-Results.
        /// </summary>
        /// <param name="Query">The Query to perform.</param>
        /// <param name="ConnectionString">The Connection-String for opening a SqlConnection.</param>
        /// <param name="DataTableName">The optional TableName.</param>
        public static DataTable SqlSelect(string Query, string ConnectionString, string DataTableName = "Table1")
        {
            // The result is keyed on a column named ID read as BIGINT, so a query without an ID
            // column cannot be used here.
            return new SqlDataTable(ConnectionString, DataTableName, Query, false, "ID", "BIGINT");
        }
    }
}
