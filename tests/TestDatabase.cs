using System;
using System.Data;
using System.IO;

using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The tests' database objects on the SQL Server stand-in: the schema.*.sql files in the order
    /// of their names, statements separated by GO lines, run once per test run on a plain
    /// connection.
    /// </summary>
    internal static class TestDatabase
    {
        public static readonly SecurityCredentials Credentials = new SecurityCredentials("tester");

        private static bool _created;

        public static string ConnectionString
        {
            get { return DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.ConnectionString; }
        }

        public static DataAccess Open()
        {
            if (!_created)
            {
                string[] files = Directory.GetFiles(AppContext.BaseDirectory, "schema*.sql");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    foreach (string statement in File.ReadAllText(file).Split(new[] { "\nGO\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Scalar(statement);
                    }
                }
                _created = true;
            }
            return DataAccessFactory.GetInstance();
        }

        /// <summary>
        /// Runs SQL on a connection of its own, outside every session.
        /// </summary>
        public static object Scalar(string sql)
        {
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            using (IDbConnection connection = dataAccess.GetConnection(ConnectionString))
            {
                connection.Open();
                return Scalar(connection, sql);
            }
        }

        /// <summary>
        /// Runs SQL on the given open connection.
        /// </summary>
        public static object Scalar(IDbConnection connection, string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// A name no other test row has.
        /// </summary>
        public static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }
}
