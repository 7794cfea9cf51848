/*
 * Builds connection settings for the test database from environment variables, falling back to
 * local defaults for host, name, user and password.
 */
using System;
using TORVIRIA.Library;

namespace Tests
{
    /// <summary>
    /// Connections to the local MariaDB that .ci/run starts; the environment may point them elsewhere.
    /// </summary>
    public static class TestDatabase
    {
        static string Env(string name, string fallback)
        {
            // Only an unset variable falls back; a variable set to an empty string is used as it
            // stands.
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }

        public static string Host => Env("TORVIRIA_TEST_DB_HOST", "127.0.0.1");
        public static string Name => Env("TORVIRIA_TEST_DB_NAME", "torviria_test");
        public static string User => Env("TORVIRIA_TEST_DB_USER", "torviria");
        public static string Password => Env("TORVIRIA_TEST_DB_PASSWORD", "torviria");

        /// <summary>
        /// Each read builds a new ConnectionData, so a test that changes one leaves the next read
        /// untouched.
        /// </summary>
        public static Data.ConnectionData MySql => new Data.ConnectionData
        {
            Driver = Data.Connectors.Connectoren.MySQL,
            ConnectionString = $"Server={Host};Database={Name};Uid={User};Pwd={Password};SslMode=None;",
            TimeOut = 30
        };

        public static Data.ConnectionData Odbc => new Data.ConnectionData
        {
            Driver = Data.Connectors.Connectoren.ODBC,
            ConnectionString = $"Driver={{{Env("TORVIRIA_TEST_ODBC_DRIVER", "MariaDB Unicode")}}};Server={Host};Database={Name};Uid={User};Pwd={Password};",
            TimeOut = 30
        };
    }
}
