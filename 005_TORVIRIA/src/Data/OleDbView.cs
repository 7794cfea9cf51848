using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;

namespace TORVIRIA.Data
{
    /// <summary>
    /// Creates a new DataTable (MemoryTable, UpdateMode is disabled!) based on a result of a given SQL-Query.
    /// </summary>
    public class OleDbView : DataTable
    {
        /// <summary>
        /// Creates a new DataTable (MemoryTable, UpdateMode is disabled!) based on a result of a given SQL-Query.
        /// </summary>
        /// <param name="connectionString">The connection string for creating the OleDbConnection</param>
        /// <param name="SqlSelectQuery">An SQL-SEELCT-Statement</param>
        public OleDbView(string connectionString, string tableName, string SqlSelectQuery)
            : base(tableName)
        {
            Initialize(connectionString, tableName, SqlSelectQuery);
        }

        /// <summary>
        /// Creates a new DataTable (MemoryTable, UpdateMode is disabled!) referencing all rows of a DataTable.
        /// </summary>
        /// <param name="connectionString">The connectionstring for the Connection</param>
        public OleDbView(string connectionString, string tableName = "")
            : base(tableName)
        {
            // The table name is placed into the SQL text as is, so it must be a valid name for the
            // provider; the default empty name produces a SELECT without a table name.
            Initialize(connectionString, tableName, string.Format("SELECT * FROM {0}", tableName));
        }

        private void Initialize(string connectionString, string tableName, string SqlSelectQuery)
        {
            OleDbDataAdapter DA = new OleDbDataAdapter(SqlSelectQuery, connectionString);
            // Fill opens and closes the connection itself when it finds the connection closed; the
            // adapter is disposed afterwards, so the table stays a detached in-memory copy.
            DA.Fill(this);
            DA.Dispose();
        }

        /// <summary>
        /// Searches all rows in a given column which match the pattern.
        /// </summary>
        public DataRow[] FindByColumn(string ColumnName, string Value, bool IsExactMode = true)
        {
            //The List
            List<DataRow> results = new List<DataRow>();

            //If the value is not given, returns emtpy list.
            if (Value == null)
                return results.ToArray();

            //If the column does not exist, returns emtpy list.
            if (!Columns.Contains(ColumnName))
                return results.ToArray();

            foreach (DataRow r in this.Rows)
            {
                // Deleted rows are skipped, because reading their values would throw, and so are
                // null cells; only string cells are compared.
                if (r.RowState != DataRowState.Deleted && !r.IsNull(ColumnName))
                    if (r[ColumnName] is string)
                    {
                        string rowValueCandidate = (string)r[ColumnName];
                        if (IsExactMode)
                            if (rowValueCandidate == Value)
                                results.Add(r);

                        // The non-exact mode is only a case-insensitive equality test using the
                        // current culture, not a substring or pattern match.
                        if (!IsExactMode)
                            if (rowValueCandidate.ToLower() == Value.ToLower())
                                results.Add(r);
                    }
            }
            return results.ToArray();
        }
        public DataRow[] FindByColumn(string ColumnName, Int64 Value)
        {
            //The List
            List<DataRow> results = new List<DataRow>();

            //If the column does not exist, returns emtpy list.
            if (!Columns.Contains(ColumnName))
                return results.ToArray();

            foreach (DataRow r in this.Rows)
            {
                if (r.RowState != DataRowState.Deleted && !r.IsNull(ColumnName))
                    if (r[ColumnName] is Int64)
                    {
                        Int64 rowValueCandidate = (Int64)r[ColumnName];
                        if (rowValueCandidate == Value)
                            results.Add(r);
                    }
            }
            return results.ToArray();
        }
        public DataRow[] FindAllByColumn<Type>(string ColumnName, params Type[] Values)
        {
            //The List
            List<DataRow> results = new List<DataRow>();

            // Searches each value separately and merges the hits, keeping each row once; no values
            // gives an empty result.
            foreach (Type value in Values)
            {
                //Do a Search for every Value
                foreach (DataRow row in FindByColumn<Type>(ColumnName, value))
                {
                    //Match, add to results, if not already in results
                    if (!results.Contains(row))
                        results.Add(row);
                }
            }

            return results.ToArray();
        }
        /// <summary>
        /// Searches the rows of the DataView for a column-value with the given pattern.
        /// </summary>
        /// <typeparam name="Type">An Class Type: string, int or Int64, dynamic</typeparam>
        /// <param name="ColumnName">The name of the Value-Column.</param>
        /// <param name="Value">The value of the DataRow in the given column, that he should be found at.</param>
        public DataRow[] FindByColumn<Type>(string ColumnName, Object Value)
        {
            //The List
            List<DataRow> results = new List<DataRow>();

            //If the pattern is of wrong type.
            if (!(Value is Type) && Value != null)
                return results.ToArray();

            //If the column does not exist, returns emtpy list.
            if (!Columns.Contains(ColumnName))
                return results.ToArray();

            foreach (DataRow r in this.Rows)
            {
                if (Value == null)
                {
                    if (r.RowState != DataRowState.Deleted && r.IsNull(ColumnName))
                        results.Add(r);
                }
                else
                {
                    if (!r.IsNull(ColumnName) && r.RowState != DataRowState.Deleted && r[ColumnName] is Type)
                    {
                        // The values are compared with dynamic ==, so strings and numbers compare
                        // by value rather than by reference.
                        dynamic rowValueCandidate = (Type)r[ColumnName];
                        dynamic valueCandidate = (Type)Value;

                        if (rowValueCandidate == valueCandidate)
                            results.Add(r);
                    }
                }
            }
            return results.ToArray();
        }

        public bool ContainsRow(DataRow SearchRow)
        {
            // Compares references, so only this exact row object counts, not a row that merely
            // holds equal values.
            foreach (var row in Rows)
                if ((DataRow)row == SearchRow)
                    return true;
            return false;
        }

    }
}
