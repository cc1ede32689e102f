/*
 * Runs one pass of the data access from a caller's side: it gets an instance from
 * DataAccessFactory, rebuilds the Book table over a plain connection, then opens a session with
 * the example credentials. Two books are created inside a transaction that is committed, one is
 * read back by its id, all books are listed through the session, and the session is closed before
 * the using block disposes the data access. CreateTable runs first so the Book table exists before
 * any object is written.
 */
using System;
using System.Collections;
using System.Data;

using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DataAccess.Example
{
    /// <summary>
    /// A mapped class of the caller's own (Book.hbm.xml).
    /// </summary>
    public class Book
    {
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
        public virtual string Author { get; set; }
    }

    /// <summary>
    /// What a caller of the data access writes: a session opened with credentials, a transaction,
    /// objects created, read back and listed, and the session closed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SecurityCredentials credentials = new SecurityCredentials("example-user");
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                CreateTable(dataAccess);

                DBSession session = dataAccess.OpenSession(credentials, false, ConnectionType.Connected);
                Console.WriteLine("Opened session " + session.SessionKey + " on connection " + session.DBConnection.Connection);

                session.BeginTransaction();
                Book first = (Book)dataAccess.CreateObject(session, new Book { Title = "Dune", Author = "Frank Herbert" });
                Book second = (Book)dataAccess.CreateObject(session, new Book { Title = "Emma", Author = "Jane Austen" });
                session.CommitTransaction();
                Console.WriteLine("Created books " + first.Id + " and " + second.Id + " and committed");

                // This is called with the credentials rather than the session. It runs after the
                // commit, so the second book's row is already committed when it is read.
                Book read = (Book)dataAccess.RetrieveObject(credentials, typeof(Book), second.Id);
                Console.WriteLine("Read back book " + read.Id + ": " + read.Title + " by " + read.Author);

                IList books = dataAccess.RetrieveObjects(session, typeof(Book));
                Console.WriteLine("Listed " + books.Count + " books:");
                // The foreach casts each list element to Book, so an element of any other type
                // would throw InvalidCastException.
                foreach (Book book in books)
                {
                    Console.WriteLine("  " + book.Id + ": " + book.Title + " by " + book.Author);
                }

                session.Close();
                Console.WriteLine("Closed the session");
            }
        }

        /// <summary>
        /// The example's table, made anew on each run on a connection of its own.
        /// </summary>
        private static void CreateTable(DataAccess dataAccess)
        {
            string connectionString = DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.ConnectionString;
            using (IDbConnection connection = dataAccess.GetConnection(connectionString))
            {
                connection.Open();
                // The drop comes first so the create succeeds when an earlier run left a Book
                // table behind; each statement runs as its own command, in this order.
                foreach (string sql in new[] { "DROP TABLE IF EXISTS Book", "CREATE TABLE Book (Id INT NOT NULL PRIMARY KEY, Title VARCHAR(200) NOT NULL, Author VARCHAR(200) NULL)" })
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
            Console.WriteLine("Created table Book");
        }
    }
}
