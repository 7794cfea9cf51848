/*
 * Integration tests for Data against live databases from TestDatabase, with the driver theories
 * run once for MySQL and once for ODBC. They check the counts returned by RunNonQuery, table and
 * column naming from Table.Get, that AsyncQuery reports rows or an error through its AsyncHasEnded
 * event, and the messages thrown for a bad connection or bad SQL. The last three tests need no
 * database and pin down Helper.Join, CopyRow and ToType on in-memory tables.
 */
using System;
using System.Data;
using System.Threading;
using TORVIRIA.Library;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        /// <summary>
        /// Each value goes through Connection, where anything other than "MySQL" selects the ODBC
        /// connection.
        /// </summary>
        public static TheoryData<string> Drivers => new TheoryData<string> { "MySQL", "ODBC" };

        static Data.ConnectionData Connection(string driver)
        {
            return driver == "MySQL" ? TestDatabase.MySql : TestDatabase.Odbc;
        }

        static string CreateTable(Data.ConnectionData connection, string name)
        {
            // Dropping first lets reruns start from an empty table; the driver suffix gives each
            // theory run its own table name.
            Data.RunNonQuery("DROP TABLE IF EXISTS " + name, connection);
            Data.RunNonQuery("CREATE TABLE " + name + " (Id INT PRIMARY KEY, Name VARCHAR(20))", connection);
            return name;
        }

        [Theory, MemberData(nameof(Drivers))]
        public void ChangesAndReadsRows(string driver)
        {
            var connection = Connection(driver);
            string table = CreateTable(connection, "rows_" + driver);

            // A two-row VALUES list reports 2 affected rows, and the update matches exactly one
            // row by its key.
            Assert.Equal(2, Data.RunNonQuery("INSERT INTO " + table + " VALUES (1, 'eins'), (2, 'zwei')", connection));
            Assert.Equal(1, Data.RunNonQuery("UPDATE " + table + " SET Name = 'two' WHERE Id = 2", connection));

            DataTable result = Data.Table.Get("SELECT Id, Name FROM " + table + " ORDER BY Id", connection, "Result");

            // The third argument becomes the TableName of the returned table.
            Assert.Equal("Result", result.TableName);
            Assert.Equal(new[] { "Id", "Name" }, new[] { result.Columns[0].ColumnName, result.Columns[1].ColumnName });
            Assert.Equal(2, result.Rows.Count);
            Assert.Equal(1, Convert.ToInt32(result.Rows[0]["Id"]));
            // ORDER BY puts Id 2 in the second row, where the update must be visible.
            Assert.Equal("two", result.Rows[1]["Name"]);

            DataTable joined = Data.Table.Get("SELECT a.Id, b.Id FROM " + table + " a JOIN " + table + " b ON a.Id = b.Id", connection);

            // Both result columns are named Id, and the second comes back as Id1, so duplicate
            // names get a number appended.
            Assert.Equal(new[] { "Id", "Id1" }, new[] { joined.Columns[0].ColumnName, joined.Columns[1].ColumnName });
            Assert.Equal(2, joined.Rows.Count);
        }

        [Fact]
        public void AsyncQueryRaisesAsyncHasEndedWithTheRows()
        {
            var connection = TestDatabase.MySql;
            string table = CreateTable(connection, "async_rows");
            Data.RunNonQuery("INSERT INTO " + table + " VALUES (7, 'sieben')", connection);

            var query = new Data.AsyncQuery { Connection = connection };
            Data.Async.QueryEventArgs ended = null;
            var done = new ManualResetEventSlim();
            // The handler runs on another thread; the event hands completion back, and ended is
            // read only after Wait returns true.
            query.AsyncHasEnded += (sender, e) => { ended = e; done.Set(); };
            query.RunQuery("SELECT Name FROM " + table);

            // The 30-second bound keeps a hung query from blocking the test run.
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.False(ended.ErrorHasOccured);
            // AffectedRows counts the one row the SELECT returned.
            Assert.Equal(1, ended.AffectedRows);
            Assert.Equal("sieben", ended.Results.Rows[0]["Name"]);
        }

        [Fact]
        public void AsyncQueryReportsAnErrorInsteadOfRows()
        {
            var query = new Data.AsyncQuery();
            // The same database is set up through SetConnection with a connection string and
            // connector instead of a ConnectionData.
            query.SetConnection(TestDatabase.MySql.ConnectionString, Data.Connectors.Connectoren.MySQL, 30);
            Data.Async.QueryEventArgs ended = null;
            var done = new ManualResetEventSlim();
            query.AsyncHasEnded += (sender, e) => { ended = e; done.Set(); };
            query.RunQuery("SELECT * FROM no_such_table");

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            // A failed query is reported through the event with ErrorHasOccured set, Results null
            // and AffectedRows 0, instead of being thrown.
            Assert.True(ended.ErrorHasOccured);
            Assert.Null(ended.Results);
            Assert.Equal(0, ended.AffectedRows);
        }

        [Theory, MemberData(nameof(Drivers))]
        public void WrongConnectionIsReportedAsSuch(string driver)
        {
            var connection = Connection(driver);
            // Replace only changes the string when it contains "Pwd=" followed by exactly the test
            // password.
            connection.ConnectionString = connection.ConnectionString.Replace("Pwd=" + TestDatabase.Password, "Pwd=wrong");

            // Assert.Throws demands the exact type Exception, so both paths wrap connection
            // failures in a plain Exception with a fixed message.
            var read = Assert.Throws<Exception>(() => Data.Table.Get("SELECT 1", connection));
            var change = Assert.Throws<Exception>(() => Data.RunNonQuery("DELETE FROM x", connection));

            Assert.Contains("Unable to establish connection", read.Message);
            Assert.Contains("Unable to establish connection", change.Message);
        }

        [Theory, MemberData(nameof(Drivers))]
        public void WrongSqlGivesTheProviderMessageWithTheCommand(string driver)
        {
            var connection = Connection(driver);

            var read = Assert.Throws<Exception>(() => Data.Table.Get("SELEKT 1", connection));
            var change = Assert.Throws<Exception>(() => Data.RunNonQuery("UPDATE no_such_table SET a = 1", connection));

            Assert.Contains("syntax", read.Message);
            // Messages end with "Command:" followed by the SQL, so the failing statement can be
            // read from the message alone.
            Assert.EndsWith("Command:SELEKT 1", read.Message);
            Assert.Contains("no_such_table", change.Message);
            Assert.EndsWith("Command:UPDATE no_such_table SET a = 1", change.Message);
            // With true as third argument, Table.Get returns the exception as its result instead
            // of throwing it.
            Assert.IsType<Exception>(Data.Table.Get("SELEKT 1", connection, true));
        }

        [Fact]
        public void JoinMatchesKeysAsTextAndKeepsEachColumnOnce()
        {
            var left = new DataTable();
            left.Columns.Add("Id", typeof(int));
            left.Columns.Add("Name", typeof(string));
            left.Rows.Add(1, "eins");
            left.Rows.Add(2, "zwei");
            var right = new DataTable();
            right.Columns.Add("Key", typeof(string));
            right.Columns.Add("Name", typeof(string));
            right.Rows.Add("2", "two");
            right.Rows.Add("3", "three");

            // Left Id 2 as int matches right Key "2" as string, so keys compare as text; Ids 1 and
            // 3 have no partner and drop out.
            DataTable joined = Data.Helper.Join(left, right, "Id", "Key");

            // Columns are the left ones followed by right columns not already present, so Name
            // appears once.
            Assert.Equal(new[] { "Id", "Name", "Key" }, new[] { joined.Columns[0].ColumnName, joined.Columns[1].ColumnName, joined.Columns[2].ColumnName });
            Assert.Single(joined.Rows);
            Assert.Equal(2, joined.Rows[0]["Id"]);
            // The shared Name column holds the right table's value, "two" rather than the left's
            // "zwei".
            Assert.Equal("two", joined.Rows[0]["Name"]);
        }

        [Fact]
        public void CopyRowCopiesByPositionWithoutAddingTheRow()
        {
            var source = new DataTable();
            source.Columns.Add("A", typeof(int));
            source.Columns.Add("B", typeof(string));
            source.Rows.Add(5, "fünf");
            var target = new DataTable();
            target.Columns.Add("X", typeof(int));
            target.Columns.Add("Y", typeof(string));
            target.Columns.Add("Z", typeof(string));

            // Values are copied by position: A to X and B to Y, while the extra Z stays DBNull;
            // the new row belongs to target but is not added to it.
            DataRow copy = Data.Helper.CopyRow(source.Rows[0], target);

            Assert.Empty(target.Rows);
            Assert.Equal(5, copy["X"]);
            Assert.Equal("fünf", copy["Y"]);
            Assert.Equal(DBNull.Value, copy["Z"]);
        }

        [Fact]
        public void ToTypeMapsDbTypesAndUnknownToDBNull()
        {
            // AnsiStringFixedLength maps to string, Time to DateTime, SByte to sbyte and Currency
            // to decimal; Xml has no mapping and gives typeof(DBNull).
            Assert.Equal(typeof(string), Data.Helper.ToType(DbType.AnsiStringFixedLength));
            Assert.Equal(typeof(DateTime), Data.Helper.ToType(DbType.Time));
            Assert.Equal(typeof(sbyte), Data.Helper.ToType(DbType.SByte));
            Assert.Equal(typeof(decimal), Data.Helper.ToType(DbType.Currency));
            Assert.Equal(typeof(DBNull), Data.Helper.ToType(DbType.Xml));
        }
    }
}
