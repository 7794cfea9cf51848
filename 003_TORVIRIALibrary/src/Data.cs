/*
 * Runs SQL text against one of four ADO.NET providers, chosen through an enum and a factory,
 * either synchronously into a DataTable or a row count, or on a BackgroundWorker that reports back
 * through an event. ConnectionData carries the driver, connection string and timeout. Every
 * connector opens a new connection per call, runs one command and closes the connection in a
 * finally block, rethrowing failures as plain Exceptions whose text starts with "Message:". Async
 * subclasses attach their DoWork handler after the base constructor attaches RunWorkerCompleted,
 * so RunQuery ends by raising AsyncHasEnded with a QueryEventArgs. Helper adds a type map, an
 * in-memory join and a row copy.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using MySql;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.ComponentModel;


namespace TORVIRIA.Library
{
    public static class Data
    {
        
        /// <summary>
        /// Gets a new connector for Connection.Driver and lets it write the count into AffectedRows
        /// by ref. The connector sets it to 0 before opening, and any failure propagates as an
        /// exception, so a returned value always comes from a completed ExecuteNonQuery.
        /// </summary>
        public static int RunNonQuery(string Query, ConnectionData Connection)
        {
            int AffectedRows = 0;
            Connectors.GetConnector(Connection.Driver).Command(ref AffectedRows, Query, Connection);
            return AffectedRows;
        }
        /// <summary>
        /// Builds a ConnectionData from loose values; the default 1200 becomes the command timeout,
        /// which ADO.NET reads as seconds, and for ODBC also the connection timeout.
        /// </summary>
        public static int RunNonQuery(string Query, Connectors.Connectoren _Driver, string _ConnectionString, int _TimeOut = 1200)
        {
            return RunNonQuery(Query, new ConnectionData() { Driver = _Driver, ConnectionString = _ConnectionString, TimeOut = _TimeOut });
        }
        public class AsyncQuery :Async  
        {
            /// <summary>
            /// The base constructor runs first, so the completion handler is already attached when
            /// the DoWork handler is added here.
            /// </summary>
            public AsyncQuery()
                : base() 
            {
                BW.DoWork +=new DoWorkEventHandler(BW_DoWork);
            }

            /// <summary>
            /// Runs on the worker thread. Any argument that is not an AsyncArgument leaves e.Result
            /// null, and the completion handler then raises no event.
            /// </summary>
            private void BW_DoWork(object sender, DoWorkEventArgs e)
            {
                if (e.Argument is AsyncArgument)
                {
                    AsyncArgument Argument = (AsyncArgument)e.Argument;
                    DataTable ResultSet = null;
                    try
                    {
                        // Table.Get rethrows connector failures, so the catch below receives the
                        // connector's "Message:" text.
                        ResultSet = Table.Get(Argument.Query, Argument.Connection, "NewTable");
                    }
                    catch(Exception ex)
                    {
                        // ResultSet is still null here because the assignment never completed, so
                        // the event args report 0 rows and a null Results table. ErrorHasOccured
                        // depends on this message being non-empty, which holds for the connectors'
                        // own exceptions.
                        e.Result = new QueryEventArgs(ResultSet,Argument.Query,ex.Message);
                        return;
                    }
                    // No error text is passed, so ErrorHasOccured is false and AffectedRows is the
                    // row count of the returned table.
                    e.Result = new QueryEventArgs(ResultSet,Argument.Query);
                }
            }
        }
        /// <summary>
        /// Holds one BackgroundWorker and one ConnectionData per instance; the concrete work is
        /// supplied by subclasses through DoWork.
        /// </summary>
        public class Async
        {
            /// <summary>
            /// Writes into the existing connection object rather than replacing it, so an object
            /// assigned through Connection and shared elsewhere changes as well.
            /// </summary>
            public void SetConnection(string connectionstring, Connectors.Connectoren driver, int timeout = 1200)
            {
                connection.ConnectionString = connectionstring;
                connection.Driver = driver;
                connection.TimeOut = timeout;
            }
            /// <summary>
            /// Replaces the stored reference; RunQuery copies whatever object is held here when it
            /// starts.
            /// </summary>
            public virtual ConnectionData Connection
            {
                get { return connection; }
                set { connection = value; }
            }
            /// <summary>
            /// Handlers receive the Async instance as sender and the outcome of a single query.
            /// </summary>
            public delegate void AsyncEnded(Object sender, QueryEventArgs e);
            /// <summary>
            /// Raised from RunWorkerCompleted, which BackgroundWorker posts through the
            /// synchronization context captured at RunWorkerAsync, so in a UI application handlers
            /// run on the UI thread.
            /// </summary>
            public event AsyncEnded AsyncHasEnded = null;
            /// <summary>
            /// Carries either a row count from a non-query or a result table from a query, plus the
            /// query text and an error message that is empty on success.
            /// </summary>
            public class QueryEventArgs
            {
                private int _affectedrows = 0;
                private string _errormessage = "";
                private string _query = "";
                private DataTable _results = null;
                /// <summary>
                /// Used for non-queries: Results stays null and AffectedRows is the count from
                /// ExecuteNonQuery.
                /// </summary>
                public QueryEventArgs(int affectedrows, string query, string errormessage = "")
                {
                    _errormessage = errormessage;
                    _query = query;
                    _affectedrows = affectedrows;
                }
                /// <summary>
                /// Used for queries: AffectedRows is derived from the table, e.g. a select
                /// returning 3 rows gives 3, and a null table gives 0.
                /// </summary>
                public QueryEventArgs(DataTable results, string query, string errormessage = "")
                {
                    _errormessage = errormessage;
                    _query = query;
                    _results = results;
                    if (results != null)
                        _affectedrows = results.Rows.Count;
                    else
                        _affectedrows = 0;
                }
                public virtual int AffectedRows
                {
                    get { return _affectedrows; }
                }
                /// <summary>
                /// True exactly when the stored message has any characters, so the default "" means
                /// success.
                /// </summary>
                public virtual bool ErrorHasOccured
                {
                    get { return _errormessage.Length > 0 ? true : false; }
                }
                public virtual string ErrorMessage
                {
                    get { return _errormessage; }
                }
                public virtual DataTable Results
                {
                    get { return _results; }
                }
            }
            /// <summary>
            /// The work item handed to RunWorkerAsync and unpacked by the subclasses' DoWork
            /// handlers.
            /// </summary>
            protected class AsyncArgument
            {
                public string Query;
                public object Identifier;
                public ConnectionData Connection;

            }
            
            /// <summary>
            /// One worker per instance; BackgroundWorker throws InvalidOperationException if
            /// RunWorkerAsync is called while it is still busy, so a second RunQuery has to wait
            /// until AsyncHasEnded fires.
            /// </summary>
            protected BackgroundWorker BW = new BackgroundWorker();
            /// <summary>
            /// Until SetConnection or Connection is used, Driver is the first enum value,
            /// MicrosoftSQL, the string is null and TimeOut is 0, which ADO.NET command timeouts
            /// treat as no limit.
            /// </summary>
            protected ConnectionData connection = new ConnectionData();
            /// <summary>
            /// Attaches only the completion handler; a plain Async has no DoWork handler, so
            /// RunQuery on it completes with a null result and raises no event.
            /// </summary>
            public Async(object SubClass = null)
            {
                BW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BW_RunWorkerCompleted);
            }

            /// <summary>
            /// Raises the event only when a DoWork handler stored a QueryEventArgs; both subclass
            /// handlers catch query exceptions, so failures arrive here as args with
            /// ErrorHasOccured set.
            /// </summary>
            private void BW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Result is QueryEventArgs)
                {
                    if (AsyncHasEnded!=null)
                        AsyncHasEnded.Invoke(this, (QueryEventArgs)e.Result);
                }
            }



            /// <summary>
            /// Starts one query on the worker thread and returns at once; the result comes only
            /// through AsyncHasEnded.
            /// </summary>
            public void RunQuery(string query, object identifier = null)
            {
                BW.WorkerSupportsCancellation = true;
                // The connection is copied so that SetConnection calls made while the query runs
                // do not affect it.
                BW.RunWorkerAsync(new AsyncArgument() { Query = query, Identifier = identifier, Connection = connection.Copy() });
            }
            /// <summary>
            /// Acts only while the worker is busy; CancelAsync just sets CancellationPending for
            /// the DoWork handler to read.
            /// </summary>
            public void Cancel()
            {
                if (BW.IsBusy)
                {
                    BW.CancelAsync();
                }
            }
        }
        public class Connectors
        {
            /// <summary>
            /// Contract for every provider: Fill hands back through ref a new table with the same
            /// name holding the query result, and Command writes the count of affected rows through
            /// ref.
            /// </summary>
            public abstract class Common
            {
                public abstract void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection);
                public abstract void  Command(ref int AffectedRows,string Query,ConnectionData Connection);
                /// <summary>
                /// Adds a column of the reader's schema; a name already in the table, as in a join
                /// selecting two Id columns, gets a number like a DataAdapter gives it (Id, Id1).
                /// </summary>
                protected static void AddColumn(DataTable TargetTable, string ColumnName, Type DataType)
                {
                    string Name = ColumnName;
                    // Tries the plain name first, then appends 1, 2, … until it is free; with Id
                    // and Id1 already present, a third Id column tries Id, Id1 and ends as Id2.
                    for (int i = 1; TargetTable.Columns.Contains(Name); i++)
                    {
                        Name = ColumnName + i;
                    }
                    TargetTable.Columns.Add(Name, DataType);
                }

            }
            /// <summary>
            /// Provider built on MySql.Data's MySqlConnection, MySqlCommand and MySqlDataReader.
            /// </summary>
            public class MySQL:Common
            {
                public override void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection)
                {
                    // A fresh table replaces the one passed in and keeps only its name, so the
                    // caller's earlier columns and rows are dropped. The argument must not be null
                    // because its TableName is read.
                    TargetTable = new DataTable(TargetTable.TableName);
                    MySqlConnection Link = new MySqlConnection(Connection.ConnectionString);
                    
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        // Any failure while opening, whatever its type, is replaced by this fixed
                        // text, so the provider's reason is not passed on.
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new MySqlCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        MySqlDataReader sqlReader = Cmd.ExecuteReader();

                        // The schema table has one row per result column in select order; adding
                        // columns in that order keeps table positions equal to reader ordinals.
                        foreach (DataRow Row in sqlReader.GetSchemaTable().Rows)
                        {
                            // Converts the schema's DataType name, e.g. "System.Int32", back to a
                            // Type with Type.GetType, so columns get the CLR types the reader
                            // reports.
                            AddColumn(TargetTable, Row["ColumnName"].ToString(), Type.GetType(Row["DataType"].ToString()));
                        }

                        while (sqlReader.Read())
                        {
                            DataRow NewRow = TargetTable.NewRow();
                            foreach (DataColumn Column in TargetTable.Columns)
                            {
                                // IndexOf gives the column's position, which matches the reader
                                // ordinal because renamed duplicates still take one slot each;
                                // database nulls arrive as DBNull and are stored as is.
                                NewRow[Column] = sqlReader.GetValue(TargetTable.Columns.IndexOf(Column));
                            }
                            TargetTable.Rows.Add(NewRow);

                        }
                    }
                    catch (MySqlException e)
                    {
                        // Provider errors keep the server's message and add the failing query
                        // text, so callers can see which statement failed.
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        // Any other failure after the connection opened is reported with the
                        // same text as a failed connection.
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                       // Runs after a successful read and after any rethrow alike, so no
                       // connection stays open when Fill leaves.
                       Link.Close();
                    }
                }
                /// <summary>
                /// Same open, execute and close steps as Fill, but without a reader; the count
                /// comes straight from ExecuteNonQuery.
                /// </summary>
                public override void Command(ref int AffectedRows, string Query, ConnectionData Connection)
                {
                    // Reset first so the caller's variable holds 0 rather than an earlier value if
                    // opening fails.
                    AffectedRows = 0;
                    MySqlConnection Link = new MySqlConnection(Connection.ConnectionString);
                  
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new MySqlCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        AffectedRows = Cmd.ExecuteNonQuery();

                    }

                    catch (MySqlException e)
                    {
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                        Link.Close();
                    }

                }
            }
            /// <summary>
            /// Same steps as the MySQL provider, using SqlClient types for SQL Server.
            /// </summary>
            public class MSSQL: Common
            {
                public override void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection)
                {
                    // As in every Fill, a new table with the caller's table name replaces the
                    // passed one.
                    TargetTable = new DataTable(TargetTable.TableName);
                    SqlConnection Link = new SqlConnection(Connection.ConnectionString);
                   
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new SqlCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        // The schema is read from this reader before any row is fetched, so
                        // columns exist before the first NewRow.
                        SqlDataReader sqlReader = Cmd.ExecuteReader();

                        foreach (DataRow Row in sqlReader.GetSchemaTable().Rows)
                        {
                            AddColumn(TargetTable, Row["ColumnName"].ToString(), Type.GetType(Row["DataType"].ToString()));
                        }

                        while (sqlReader.Read())
                        {
                            DataRow NewRow = TargetTable.NewRow();
                            foreach (DataColumn Column in TargetTable.Columns)
                            {
                                NewRow[Column] = sqlReader.GetValue(TargetTable.Columns.IndexOf(Column));
                            }
                            TargetTable.Rows.Add(NewRow);

                        }
                    }
                    catch (SqlException e)
                    {
                        // Only SqlException keeps the server text; any other error after opening
                        // becomes the generic connection message.
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                        Link.Close();
                    }
                }
                /// <summary>
                /// Non-query counterpart for SQL Server; the count is whatever ExecuteNonQuery
                /// reports for the statement.
                /// </summary>
                public override void Command(ref int AffectedRows, string Query, ConnectionData Connection)
                {
                    AffectedRows = 0;
                    SqlConnection Link = new SqlConnection(Connection.ConnectionString);
                  
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new SqlCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        AffectedRows = Cmd.ExecuteNonQuery();

                    }

                    catch (SqlException e)
                    {
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                        Link.Close();
                    }
                }
            }
            /// <summary>
            /// Same steps using OleDb types, for any data source reachable through an OLE DB
            /// provider named in the connection string.
            /// </summary>
            public class OLEDB: Common
            {
                public override void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection)
                {
                    TargetTable = new DataTable(TargetTable.TableName);
                    OleDbConnection Link = new OleDbConnection(Connection.ConnectionString);
                    
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new OleDbCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        // Column names and types come from the OLE DB provider's schema, so their
                        // exact names can differ from those given by the other providers for the
                        // same query.
                        OleDbDataReader sqlReader = Cmd.ExecuteReader();

                        foreach (DataRow Row in sqlReader.GetSchemaTable().Rows)
                        {
                            AddColumn(TargetTable, Row["ColumnName"].ToString(), Type.GetType(Row["DataType"].ToString()));
                        }

                        while (sqlReader.Read())
                        {
                            DataRow NewRow = TargetTable.NewRow();
                            foreach (DataColumn Column in TargetTable.Columns)
                            {
                                NewRow[Column] = sqlReader.GetValue(TargetTable.Columns.IndexOf(Column));
                            }
                            TargetTable.Rows.Add(NewRow);
                        }
                    }
                    catch (OleDbException e)
                    {
                        // Only OleDbException keeps the provider text and the query; other errors
                        // get the fixed connection message.
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                        Link.Close();
                    }

                }
                /// <summary>
                /// Non-query counterpart for OLE DB; AffectedRows stays 0 if opening fails.
                /// </summary>
                public override void Command(ref int AffectedRows, string Query, ConnectionData Connection)
                {
                    AffectedRows = 0;
                    OleDbConnection Link = new OleDbConnection(Connection.ConnectionString);
                  
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new OleDbCommand(Query, Link);
                        Cmd.CommandTimeout = Connection.TimeOut;
                        AffectedRows = Cmd.ExecuteNonQuery();

                    }
                    catch (OleDbException e)
                    {
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    } catch {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }


                    finally
                    {
                        Link.Close();
                    }
                }
            }
            /// <summary>
            /// Same steps using Odbc types; this provider is also the fallback chosen by
            /// GetConnector.
            /// </summary>
            public class ODBC:Common
            {
                public override void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection)
                {
                    TargetTable = new DataTable(TargetTable.TableName);
                    OdbcConnection Link = new OdbcConnection(Connection.ConnectionString);
                    // Only the ODBC connectors also apply the timeout to the connection itself, so
                    // the wait while opening is bounded by the same number of seconds as the
                    // command; the other providers take that limit from the connection string.
                    Link.ConnectionTimeout = Connection.TimeOut;
                    
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new OdbcCommand(Query, Link);
                        Cmd.CommandTimeout=Connection.TimeOut;
                        // From here on the reader is filled exactly like the other providers, so
                        // table shape depends only on the driver's schema.
                        OdbcDataReader sqlReader = Cmd.ExecuteReader();

                        foreach (DataRow Row in sqlReader.GetSchemaTable().Rows)
                        {
                            AddColumn(TargetTable, Row["ColumnName"].ToString(), Type.GetType(Row["DataType"].ToString()));
                        }

                        while (sqlReader.Read())
                        {
                            DataRow NewRow = TargetTable.NewRow();
                            foreach (DataColumn Column in TargetTable.Columns)
                            {
                                NewRow[Column] = sqlReader.GetValue(TargetTable.Columns.IndexOf(Column));
                            }
                            TargetTable.Rows.Add(NewRow);
                        }
                    }
                    catch (OdbcException e)
                    {
                        // OdbcException text and the query are kept; any other failure becomes the
                        // fixed connection message.
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch { 
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }


                    finally
                    {
                        Link.Close();
                    }
                }
                /// <summary>
                /// Non-query counterpart for ODBC, with the same connection timeout applied before
                /// opening.
                /// </summary>
                public override void Command(ref int AffectedRows, string Query, ConnectionData Connection)
                {
                    AffectedRows = 0;
                    OdbcConnection Link = new OdbcConnection(Connection.ConnectionString);
                    Link.ConnectionTimeout = Connection.TimeOut;
                    try
                    {
                        Link.Open();
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    try
                    {
                        var Cmd = new OdbcCommand(Query, Link);
                        Cmd.CommandTimeout=Connection.TimeOut;
                        AffectedRows = Cmd.ExecuteNonQuery();

                    }
                    catch (OdbcException e)
                    {
                        throw new Exception("Message: " + e.Message + " Command:" + Query);
                    }
                    catch
                    {
                        throw new Exception("Message: Unable to establish connection. Please check your connection settings.");
                    }
                    finally
                    {
                        Link.Close();
                    }
                }
            }
            /// <summary>
            /// Values select a provider in GetConnector; MicrosoftSQL is the first value, so it is
            /// also the default of an unset Driver field.
            /// </summary>
            public enum Connectoren
            {
                MicrosoftSQL,
                ODBC,
                OLEDB,
                MySQL
            }

            /// <summary>
            /// Creates a new connector on every call; the connectors keep no state of their own, so
            /// callers never share an instance.
            /// </summary>
            public static Common GetConnector(Connectoren Item)
            {
                switch (Item)
                {
                    case Connectoren.MicrosoftSQL:  return new MSSQL();
                    case Connectoren.MySQL: return new MySQL();
                    case Connectoren.ODBC: return new ODBC();
                    case Connectoren.OLEDB: return new OLEDB();
                }
                // Reached only by values outside the four members, such as an int cast to the
                // enum, e.g. (Connectoren)7 gives the ODBC connector.
                return new ODBC();
            }
        }
        /// <summary>
        /// Plain settings holder with public fields; TimeOut is passed to ADO.NET as seconds.
        /// </summary>
        public class ConnectionData
        {
            public Connectors.Connectoren Driver;
            public string ConnectionString;
            public int TimeOut;
            /// <summary>
            /// Copies the three fields into a new object; strings are immutable, so later changes
            /// to the original leave the copy unchanged.
            /// </summary>
            public ConnectionData Copy()
            {
                return new ConnectionData() { Driver = Driver, ConnectionString = ConnectionString, TimeOut = TimeOut };
            }
        }
        /// <summary>
        /// Runs Data.RunNonQuery on the worker and reports the affected row count through the same
        /// completion event as AsyncQuery.
        /// </summary>
        public class AsyncNonQuery : Async 
        {
            public AsyncNonQuery() 
                : base()
            {
                BW.DoWork += new DoWorkEventHandler(BW_DoWork);
            }


            /// <summary>
            /// Same argument check as AsyncQuery: a non-AsyncArgument leaves e.Result null and no
            /// event is raised.
            /// </summary>
            private void BW_DoWork(object sender, DoWorkEventArgs e)
            {
                if (e.Argument is AsyncArgument)
                {
                    AsyncArgument Argument = (AsyncArgument)e.Argument;
                    int AffectedRows = 0;
                    try
                    {
                        AffectedRows = Data.RunNonQuery(Argument.Query, Argument.Connection);
                    }
                    catch (Exception ex)
                    {
                        // The count is still 0 here, so the failure event reports 0 rows with the
                        // exception text.
                        e.Result = new QueryEventArgs(AffectedRows, Argument.Query, ex.Message);
                        return;
                    }
                    e.Result = new QueryEventArgs(AffectedRows, Argument.Query);
                }
            } 
        }
        public static class Helper
        {
            /// <summary>
            /// Maps an ADO.NET DbType to a CLR type; any value without a case, such as DbType.Xml,
            /// yields typeof(DBNull).
            /// </summary>
            public static Type ToType(DbType dbType)
            {
                Type Result = typeof(DBNull);
                switch (dbType)
                {
                    case DbType.String:
                        Result = typeof(String);
                        break;
                    case DbType.UInt64:
                        Result = typeof(UInt64);
                        break;
                    case DbType.Int64:
                        Result = typeof(Int64);
                        break;
                    case DbType.Int32:
                        Result = typeof(Int32);
                        break;
                    case DbType.UInt32:
                        Result = typeof(UInt32);
                        break;
                    case DbType.Single:
                        Result = typeof(Single);
                        break;
                    case DbType.Date:
                        Result = typeof(DateTime);
                        break;
                    case DbType.DateTime:
                    case DbType.DateTime2:
                        Result = typeof(DateTime);
                        break;
                    case DbType.DateTimeOffset:
                        Result = typeof(DateTimeOffset);
                        break;
                    // Time is mapped to DateTime rather than TimeSpan, so callers get a date value
                    // whose time part carries the data.
                    case DbType.Time:
                        Result = typeof(DateTime);
                        break;
                    case DbType.StringFixedLength:
                        Result = typeof(String);
                        break;
                    case DbType.UInt16:
                        Result = typeof(UInt16);
                        break;
                    case DbType.Int16:
                        Result = typeof(Int16);
                        break;
                    case DbType.SByte:
                        Result = typeof(SByte);
                        break;
                    case DbType.Byte:
                        Result = typeof(Byte);
                        break;
                    case DbType.Object:
                        Result = typeof(Object);
                        break;
                    case DbType.AnsiString:
                        Result = typeof(String);
                        break;
                    case DbType.AnsiStringFixedLength:
                        Result = typeof(String);
                        break;
                    case DbType.VarNumeric:
                        Result = typeof(Decimal);
                        break;
                    case DbType.Currency:
                        Result = typeof(Decimal);
                        break;
                    case DbType.Binary:
                        Result = typeof(Byte[]);
                        break;
                    case DbType.Decimal:
                        Result = typeof(Decimal);
                        break;
                    case DbType.Double:
                        Result = typeof(double);
                        break;
                    case DbType.Guid:
                        Result = typeof(Guid);
                        break;
                    case DbType.Boolean:
                        Result = typeof(Boolean);
                        break;
                    default:
                        break;
                }
                return Result;
            }
            /// <summary>
            /// Inner join in memory with a nested loop, so work grows with left rows times right
            /// rows. The result table is named "ResultSet" and has the union of both tables' column
            /// names.
            /// </summary>
            public static DataTable Join(DataTable LeftTable, DataTable RightTable, string LeftPrimaryColumn, string RightPrimaryColumn)
            {
                var TargetTable = new DataTable("ResultSet");
                foreach (DataColumn item in LeftTable.Columns)
                {
                    // A name already present is skipped, so for a name in both tables the left
                    // table's data type is kept.
                    if (!(TargetTable.Columns.Contains(item.ColumnName)))
                    {
                        TargetTable.Columns.Add(item.ColumnName, item.DataType);
                    }
                }
                // Right-table columns whose names already came from the left table are not added
                // again; their values share the left column.
                foreach (DataColumn item in RightTable.Columns)
                {
                    if (!(TargetTable.Columns.Contains(item.ColumnName)))
                    {
                        TargetTable.Columns.Add(item.ColumnName, item.DataType);
                    }
                }

                foreach (DataRow lrow in LeftTable.Rows)
                {
                    foreach (DataRow rrow in RightTable.Rows)
                    {
                        // Keys are compared as strings, so 1 and 1.0, or an int 5 and a string
                        // "5", are matched by text; a DBNull key matches no row.
                        if (!(lrow[LeftPrimaryColumn] is DBNull) && !(rrow[RightPrimaryColumn] is DBNull) && lrow[LeftPrimaryColumn].ToString() == rrow[RightPrimaryColumn].ToString())
                        {
                            DataRow Row = TargetTable.NewRow();
                            foreach (DataColumn column in LeftTable.Columns)
                            {
                                Row[column.ColumnName] = lrow[column.ColumnName];
                            }
                            // Right values are written after left ones, so for a shared column
                            // name the result shows the right row's value, e.g. a Name column in
                            // both tables ends up with the right table's Name.
                            foreach (DataColumn column in RightTable.Columns)
                            {
                                Row[column.ColumnName] = rrow[column.ColumnName];
                            }
                            // Every matching pair adds one row: a left row matching two right rows
                            // gives two result rows, and left or right rows without a match are
                            // left out.
                            TargetTable.Rows.Add(Row);
                        }
                    }
                }
                return TargetTable;
            }
            /// <summary>
            /// Copies values by position into a new row of Target but does not add it; the caller
            /// must call Target.Rows.Add. Target needs at least as many columns as the source, with
            /// compatible types in the same order.
            /// </summary>
            public static DataRow CopyRow(DataRow Source, DataTable Target)
            {
                DataRow Row = Target.NewRow();
                // Runs from 0 through Count - 1, so every source column is copied; a source with 3
                // columns fills Target positions 0, 1 and 2.
                for (int i = 0; i <= Source.Table.Columns.Count - 1; i++)
                {
                    Row[i] = Source[i];
                }
                return Row;
            }
        }
        /// <summary>
        /// Synchronous entry points for queries; every path goes through a connector's Fill, which
        /// builds the result table.
        /// </summary>
        public static class Table
        {

            /// <summary>
            /// Returns either the filled DataTable or, when ReturnException is true, the Exception
            /// itself, so the caller has to test the returned object's type.
            /// </summary>
            public static object Get(string Query, ConnectionData Connection, bool ReturnException, string TableName = "NewTable")
            {
                DataTable Table = new DataTable(TableName);
                try
                {
                    Connectors.GetConnector(Connection.Driver).Fill(ref Table, Query, Connection);
                }
                catch (Exception e)
                {
                    // With ReturnException false the exception is rethrown and this overload
                    // behaves like the DataTable one.
                    if (ReturnException) return e;
                    else
                        throw e;
                }
                return Table;
            }
            /// <summary>
            /// Throws on any failure with the connector's "Message:" text; the table has the given
            /// name, "NewTable" by default.
            /// </summary>
            public static DataTable Get(string Query, ConnectionData Connection, string TableName="NewTable")
            {
                DataTable Table = new DataTable(TableName);
                try
                {
                    Connectors.GetConnector(Connection.Driver).Fill(ref Table, Query, Connection);
                }
                catch (Exception e)
                {
                    throw e;
                }
                return Table;
            }
            /// <summary>
            /// Builds a ConnectionData from loose values; the default timeout 1200 is in seconds,
            /// as in RunNonQuery.
            /// </summary>
            public static DataTable Get(string Query, Connectors.Connectoren _Driver, string _Connectionstring, int _Timeout = 1200,string TableName="NewTable")
            {
                return Get(Query, new ConnectionData() { Driver = _Driver, ConnectionString = _Connectionstring, TimeOut = _Timeout }, TableName);
            }
            /// <summary>
            /// Replaces the caller's reference with a new table that has the same name; the object
            /// passed in is not changed. TargetTable must not be null because its name is read
            /// first.
            /// </summary>
            public static void Fill(ref DataTable TargetTable, string Query, ConnectionData Connection)
            {
                TargetTable = Get(Query, Connection, TargetTable.TableName);
            }
            /// <summary>
            /// Convenience overload that packs the driver, string and timeout into a ConnectionData
            /// and fills through the overload above.
            /// </summary>
            public static void Fill(ref DataTable TargetTable, string Query, Connectors.Connectoren _Driver, string _Connectionstring, int _Timeout = 1200)
            {
                Fill(ref TargetTable, Query, new ConnectionData() { Driver = _Driver, ConnectionString = _Connectionstring, TimeOut = _Timeout });
            }
        }
    }
}
