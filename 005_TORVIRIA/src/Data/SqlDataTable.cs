/*
 * Loads the rows of a SQL query into a DataTable subclass through a SqlDataAdapter, records which
 * rows change, and writes them back. Initialize builds the adapter; when saving is enabled it also
 * generates the insert, update and delete commands and opens up the identity column before
 * filling. RowChanged and RowDeleted handlers collect rows into changedRows, which the
 * parameterless Save sends through the adapter and then clears. After each successful insert,
 * adapter_RowUpdated reads the database-generated identity back into the row. The Find methods
 * scan Rows one by one and skip deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace TORVIRIA.Data
{
  public class SqlDataTable : DataTable
  {

    /// <summary>
    /// Set before Initialize runs, because Initialize reads it to decide whether commands are
    /// built; Save throws when it is false.
    /// </summary>
    public bool IsSavingEnabled { get; internal set; }
    public String IdentityColumnName { get; internal set; }
    public String IdentitySqlType { get; internal set; }
    /// <summary>
    /// Becomes true once any row event is recorded, and goes false again only through the
    /// parameterless Save.
    /// </summary>
    public bool UnsavedChanges { get { return changedRows.Count > 0; } }

    protected SqlDataAdapter sqlDataAdapter;
    protected SqlCommandBuilder sqlCommandBuilder;
    /// <summary>
    /// Filled by the row event handler without duplicates; the Save overloads that take rows do not
    /// remove from it.
    /// </summary>
    protected List<DataRow> changedRows = new List<DataRow>();

    /// <summary>
    /// The properties are assigned before Initialize because Initialize reads IsSavingEnabled and
    /// IdentityColumnName.
    /// </summary>
    public SqlDataTable(string connectionString, string tableName, string SqlSelectQuery, bool _IsSavingEnabled = true, string _IdentityColumn = "ID", string _IdentitySqlType = "BIGINT")
      : base(tableName)
    {
      IsSavingEnabled = _IsSavingEnabled;
      IdentityColumnName = _IdentityColumn;
      IdentitySqlType = _IdentitySqlType;
      Initialize(connectionString, tableName, SqlSelectQuery);
    }
    public SqlDataTable(string connectionString, string tableName = "", bool _IsSavingEnabled = true, string _IdentityColumn = "ID", string _IdentitySqlType = "BIGINT")
      : base(tableName)
    {
      IsSavingEnabled = _IsSavingEnabled;
      IdentityColumnName = _IdentityColumn;
      IdentitySqlType = _IdentitySqlType;
      Initialize(connectionString, tableName, String.Format("SELECT * FROM {0}", tableName));
    }

    private void Initialize(string connectionString, string tableName, string SqlSelectQuery)
    {
      sqlDataAdapter = new SqlDataAdapter(SqlSelectQuery, connectionString);
      // The builder derives the write commands from the select; generating update and delete
      // commands throws if the select returns no primary key or unique column.
      sqlCommandBuilder = new SqlCommandBuilder(sqlDataAdapter);
      if (IsSavingEnabled)
      {
        sqlDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
        sqlDataAdapter.RowUpdated += adapter_RowUpdated;
        sqlDataAdapter.InsertCommand = sqlCommandBuilder.GetInsertCommand();
        sqlDataAdapter.UpdateCommand = sqlCommandBuilder.GetUpdateCommand();
        sqlDataAdapter.DeleteCommand = sqlCommandBuilder.GetDeleteCommand();
      }
      if (IsSavingEnabled)
      {
        sqlDataAdapter.FillSchema(this, SchemaType.Mapped);  //Fill the DataTable schema before changing columns
      }
      if (IsSavingEnabled)
      {
        // With saving on, the identity column must be among the selected columns, since Columns
        // returns null for an unknown name. AllowDBNull lets new rows stay empty there until the
        // database assigns a value.
        Columns[IdentityColumnName].ReadOnly = false; //if the column is set to read only set it to something else so it will be possible to edit
        Columns[IdentityColumnName].AutoIncrement = false;
        Columns[IdentityColumnName].AllowDBNull = true;
      }
      // A failed load reaches the caller instead of leaving the table empty or partly filled.
      sqlDataAdapter.Fill(this);
      // Subscribed only after Fill, so the rows loaded by Fill are not recorded as changes.
      this.RowChanged += ProductPackages_RowChanged;
      this.RowDeleted += ProductPackages_RowChanged;
    }

    /// <summary>
    /// Runs once per row during Update, acting only on inserts that succeeded.
    /// </summary>
    private void adapter_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
    {
      if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
      {
        // Uses the select command's connection, which the insert also used, and casts to
        // IdentitySqlType, so with BIGINT the value arrives as Int64 and FindByColumn(string,
        // Int64) can find it.
        object result = new SqlCommand(string.Format("SELECT CAST(@@IDENTITY AS {0})", IdentitySqlType)
          , sqlDataAdapter.SelectCommand.Connection).ExecuteScalar();
        if (result != null && result != DBNull.Value)
          e.Row[IdentityColumnName] = result;
      }
    }

    void ProductPackages_RowChanged(object sender, DataRowChangeEventArgs e)
    {
      if (!changedRows.Contains(e.Row))
        changedRows.Add(e.Row);
    }

    /// <summary>
    /// Clearing after the update keeps the list for a retry if Update throws, and also drops rows
    /// re-recorded by the commit events that the update raises.
    /// </summary>
    public void Save()
    {
      Save(changedRows.ToArray());
      changedRows.Clear();
    }

    /// <summary>
    /// These overloads save only the given rows and leave changedRows as it is, so UnsavedChanges
    /// can stay true.
    /// </summary>
    public void Save(List<DataRow> desiredRow)
    {
      Save(desiredRow.ToArray());
    }
    public void Save(DataRow desiredRow)
    {
      List<DataRow> l = new List<DataRow>();
      l.Add(desiredRow);
      Save(l.ToArray());
    }
    public void Save(DataRow[] desiredRows)
    {
      if (!IsSavingEnabled)
        throw new Exception("Saving was not intended to get used");
      // Each row is sent as an insert, update or delete according to its RowState; unchanged rows
      // are skipped.
      sqlDataAdapter.Update(desiredRows);

    }

    /// <summary>
    /// A null Value or an unknown column gives an empty array. Only cells that hold strings are
    /// compared.
    /// </summary>
    public DataRow[] FindByColumn(string ColumnName, String Value, bool IsExactMode = true)
    {
      List<DataRow> l = new List<DataRow>();
      if (Value == null || !this.Columns.Contains(ColumnName))
        return l.ToArray();
      foreach (DataRow DR in Rows)
      {
        if (DR.RowState == DataRowState.Deleted)
          continue;
        if (!DR.IsNull(ColumnName) && DR[ColumnName] is string)
        {
          String TData = (String)DR[ColumnName];
          if (IsExactMode && TData == Value)
            l.Add(DR);
          // The case-insensitive mode lower-cases both sides, so "Box" matches "box".
          if (!IsExactMode && TData.ToLower() == Value.ToLower())
            l.Add(DR);
        }
      }

      return l.ToArray();
    }
    /// <summary>
    /// A cell matches only if it holds a boxed Int64, so an Int32 cell holding 5 does not match 5L.
    /// </summary>
    public DataRow[] FindByColumn(string ColumnName, Int64 Value)
    {
      List<DataRow> l = new List<DataRow>();
      if (!this.Columns.Contains(ColumnName))
        return l.ToArray();
      foreach (DataRow DR in Rows)
      {
        if (DR.RowState == DataRowState.Deleted)
          continue;
        if (!DR.IsNull(ColumnName) && DR[ColumnName] is Int64 && (Int64)DR[ColumnName] == Value)
          l.Add(DR);

      }

      return l.ToArray();
    }

    /// <summary>
    /// Returns the union of matches for each value in first-seen order, with no duplicate rows; no
    /// values gives an empty array.
    /// </summary>
    public DataRow[] FindAllByColumn<Type>(string ColumnName, params Type[] Values)
    {
      List<DataRow> drl = new List<DataRow>();
      foreach (Type T in Values)
      {
        foreach (DataRow dr in FindByColumn<Type>(ColumnName, T))
        {
          if (!drl.Contains(dr))
            drl.Add(dr);
        }
      }

      return drl.ToArray();
    }

    /// <summary>
    /// A null Value matches rows whose cell is null. A non-null Value of the wrong type gives an
    /// empty array.
    /// </summary>
    public DataRow[] FindByColumn<Type>(string ColumnName, object Value)
    {
      List<DataRow> l = new List<DataRow>();
      if ((!(Value is Type) && Value != null) || !this.Columns.Contains(ColumnName))
        return l.ToArray();
      foreach (DataRow DR in Rows)
      {
        if (Value == null)
        {
          if (DR.RowState == DataRowState.Deleted)
            continue;
          if (DR.IsNull(ColumnName))
            l.Add(DR);
        }
        else
        {
          if (DR.RowState == DataRowState.Deleted)
            continue;
          if (!DR.IsNull(ColumnName) && DR[ColumnName] is Type)
          {
            // dynamic is needed because == cannot be applied to an unconstrained type parameter;
            // the operator is chosen at run time from the actual values.
            dynamic DValue = (Type)DR[ColumnName];
            dynamic TValue = (Type)Value;
            if (DValue == TValue)
              l.Add(DR);
          }
        }
      }

      return l.ToArray();
    }

    /// <summary>
    /// Returns the first match or null. The identity must already be of Type, so
    /// FindByIdentity&lt;long&gt;(5) returns null because a boxed int is not a long.
    /// </summary>
    public DataRow FindByIdentity<Type>(object Identity)
    {
      if ((!(Identity is Type)) || !this.Columns.Contains(IdentityColumnName))
        return null;
      DataRow[] drl = FindByColumn<Type>(IdentityColumnName, Identity);
      if (drl.Length > 0)
        return drl[0];
      return null;
    }

    public Boolean ContainsRow(DataRow SearchRow)
    {
      // Compares by reference, and deleted rows count too.
      foreach (DataRow DR in Rows)
        if (DR == SearchRow)
          return true;
      return false;
    }


  }
}
