/*
 * Runs HQL, named and plain SQL queries, bulk deletes and updates, DataSet reads, stored
 * procedures and id generation through DataAccess, in both the session and credentials forms where
 * one exists. Insert writes rows with plain SQL under ids it hands out itself, counting down from
 * a static start, so every row a test makes can be found by its fresh name and never collides with
 * a generated id. Tests that must leave nothing behind roll back their transaction; the others
 * leave their uniquely named rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.DataAccess;
using NHibernate;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// HQL, named and SQL queries, stored procedures and generated ids, on rows each test makes
    /// (negative ids, below what the increment generator hands out, under a name of its own).
    /// </summary>
    public class QueryTests
    {
        /// <summary>
        /// Static and shared by all tests in the class; each Insert moves it one lower, so the
        /// first id handed out is -1000001.
        /// </summary>
        private static int _lastId = -1000000;

        private static DBSession Connected(DataAccess dataAccess)
        {
            return dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
        }

        /// <summary>
        /// Inserts straight through SQL so the row exists without any object passing through the
        /// session; Version starts at 1.
        /// </summary>
        private static int Insert(DataAccess dataAccess, DBSession s, string name, int amount)
        {
            int id = --_lastId;
            // ExecuteSQLQuery returns the affected row count, which must be exactly 1 for a single
            // insert.
            Assert.Equal(1, dataAccess.ExecuteSQLQuery(s, string.Format(
                "INSERT INTO Widget (Id, Version, Name, Amount) VALUES ({0}, 1, '{1}', {2})", id, name, amount)));
            return id;
        }

        [Fact]
        public void ExecuteSQLQueryReturnsTheRowsAffected()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                Insert(dataAccess, s, name, 1);
                Insert(dataAccess, s, name, 2);
                // Both rows under the name are updated, so the count is 2; a name that matches
                // nothing gives 0, not an error.
                Assert.Equal(2, dataAccess.ExecuteSQLQuery(s, "UPDATE Widget SET Amount = 3 WHERE Name = '" + name + "'"));
                Assert.Equal(0, dataAccess.ExecuteSQLQuery(s, "DELETE FROM Widget WHERE Name = 'none" + name + "'"));
                s.Close();
            }
        }

        [Fact]
        public void ExecuteQueryBindsNamedParametersWithAndWithoutTypes()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                int id = Insert(dataAccess, s, name, 7);
                Insert(dataAccess, s, name, 2);
                // One parameter names its NHibernate type and the other leaves it to be inferred;
                // of amounts 7 and 2 only 7 passes > 5, so one Widget comes back.
                IList widgets = dataAccess.ExecuteQuery(s, "from Widget w where w.Name = :name and w.Amount > :amount",
                    new ArrayList { new NamedParameter("name", name, NHibernateUtil.String), new NamedParameter("amount", 5) });
                Assert.Equal(id, Assert.IsType<Widget>(Assert.Single(widgets)).Id);
                s.Close();
                // A projection of one property gives plain values rather than entities, here 2
                // then 7 as ordered.
                IList amounts = dataAccess.ExecuteQuery(TestDatabase.Credentials, "select w.Amount from Widget w where w.Name = :name order by w.Amount",
                    new ArrayList { new NamedParameter("name", name) });
                Assert.Equal(new object[] { 2, 7 }, amounts);
            }
        }

        [Fact]
        public void ExecuteNamedQueryRunsTheMappedQuery()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                int first = Insert(dataAccess, s, name, 1);
                int second = Insert(dataAccess, s, name, 2);
                // The mapped query returns the second insert first; the credentials form runs the
                // same query in its own session.
                IList widgets = dataAccess.ExecuteNamedQuery(s, "WidgetsByName", new ArrayList { new NamedParameter("name", name) });
                Assert.Equal(new[] { second, first }, new[] { ((Widget)widgets[0]).Id, ((Widget)widgets[1]).Id });
                s.Close();
                Assert.Equal(2, dataAccess.ExecuteNamedQuery(TestDatabase.Credentials, "WidgetsByName", new ArrayList { new NamedParameter("name", name) }).Count);
            }
        }

        [Fact]
        public void DeleteObjectsDeletesWhatTheHqlSelects()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                Insert(dataAccess, s, name, 1);
                int kept = Insert(dataAccess, s, name, 2);
                // DeleteObjects removes what the HQL selects, but the deletes reach the database
                // only after Flush, which must come before the SQL check in the same session.
                dataAccess.DeleteObjects(s, "from Widget w where w.Name = '" + name + "' and w.Amount = 1");
                dataAccess.Flush(s);
                // A one-column SQL query yields bare values, not one-element arrays.
                Assert.Equal(new object[] { kept }, dataAccess.ExecuteSQLQueryAsCollection(s, "SELECT Id FROM Widget WHERE Name = '" + name + "'"));
                s.Close();
                dataAccess.DeleteObjects(TestDatabase.Credentials, "from Widget w where w.Name = '" + name + "'");
                Assert.Empty(dataAccess.ExecuteSQLQueryAsCollection(TestDatabase.Credentials, "SELECT Id FROM Widget WHERE Name = '" + name + "'"));
            }
        }

        [Fact]
        public void BatchUpdateReturnsTheRowsAffectedAndInvalidatesTheCache()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                int id = Insert(dataAccess, s, name, 1);
                Insert(dataAccess, s, name, 2);
                // Loading the row caches it with Amount 1 before the bulk update changes it.
                Assert.Equal(1, ((Widget)dataAccess.RetrieveObject(s, typeof(Widget), id)).Amount);
                s.Close();
                // BatchUpdate returns the rows it touched; given the type, the test expects the
                // later retrieval to read 9 rather than the cached 1.
                Assert.Equal(2, dataAccess.BatchUpdate(TestDatabase.Credentials, "update Widget set Amount = 9 where Name = '" + name + "'", typeof(Widget)));
                Assert.Equal(9, ((Widget)dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), id)).Amount);
            }
        }

        [Fact]
        public void SqlCollectionsGiveRowsValuesAliasesAndEntities()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                int first = Insert(dataAccess, s, name, 4);
                int second = Insert(dataAccess, s, name, 5);
                // Ids count down, so ORDER BY Id puts the second insert first.
                string where = " FROM Widget WHERE Name = '" + name + "' ORDER BY Id";

                IList rows = dataAccess.ExecuteSQLQueryAsCollection(s, "SELECT Id, Amount" + where);
                // A multi-column query yields one object array per row, columns in select order.
                Assert.Equal(new object[] { second, 5 }, (object[])rows[0]);
                // The generic form converts each value to long: amounts 5 then 4 in id order.
                Assert.Equal(new[] { 5L, 4L }, dataAccess.ExecuteSQLQueryAsCollection<long>(s, "SELECT Amount" + where));

                // With aliases each row becomes a dictionary keyed by alias; GetValue on the list
                // reads the first row, and indexing reaches the second.
                IList aliased = dataAccess.ExecuteSQLQueryAsCollectionWithAliases(s, "SELECT Id AS WidgetId, Amount AS Total" + where);
                Assert.Equal(second, QueryResultHelper.GetValue<int>(aliased, "WidgetId"));
                Assert.Equal(4, QueryResultHelper.GetValue<int>((IDictionary)aliased[1], "Total"));

                // SELECT * is turned into Widget entities, in the same id order.
                IList<Widget> widgets = dataAccess.ExecuteSQLQueryAsEntityCollection<Widget>(s, "SELECT *" + where);
                Assert.Equal(new[] { second, first }, new[] { widgets[0].Id, widgets[1].Id });
                Assert.Equal(name, widgets[1].Name);
                s.Close();
            }
        }

        [Fact]
        public void UniqueResultGivesTheFirstRowAsTheType()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                Insert(dataAccess, s, name, 4);
                Insert(dataAccess, s, name, 6);
                // Results convert to the requested type: COUNT gives 2, SUM of 4 and 6 gives 10m,
                // and a query with no row gives null.
                Assert.Equal(2, dataAccess.ExecuteSQLQueryAsUniqueResult<int>(s, "SELECT COUNT(*) FROM Widget WHERE Name = '" + name + "'"));
                s.Close();
                Assert.Equal(10m, dataAccess.ExecuteSQLQueryAsUniqueResult<decimal>(TestDatabase.Credentials, "SELECT SUM(Amount) FROM Widget WHERE Name = '" + name + "'"));
                Assert.Null(dataAccess.ExecuteSQLQueryAsUniqueResult<string>(TestDatabase.Credentials, "SELECT Name FROM Widget WHERE Name = 'none" + name + "'"));
            }
        }

        [Fact]
        public void ADataSetHoldsOneBrariVanDataTableForEachResultSet()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                s.BeginTransaction();
                int id = Insert(dataAccess, s, name, 3);
                // Two statements in one call give two result sets, which take the table names in
                // order.
                DataSet dataSet = dataAccess.ExecuteSQLQueryAsDataSet(s, "SELECT Id, Name FROM Widget WHERE Name = '" + name
                    + "'; SELECT Amount FROM Widget WHERE Name = '" + name + "'", new[] { "Names", "Amounts" });
                Assert.Equal(2, dataSet.Tables.Count);
                // Tables are BrariVanDataTable and rows BrariVanDataRow, whose indexer returns a
                // wrapper read through Value; the plain DataTable indexer below gives the raw
                // value.
                BrariVanDataRow row = Assert.IsType<BrariVanDataRow>(Assert.Single(Assert.IsType<BrariVanDataTable>(dataSet.Tables["Names"]).Rows));
                Assert.Equal(id, row["Id"].Value);
                Assert.Equal(3, dataSet.Tables["Amounts"].Rows[0]["Amount"]);
                // Rolling back removes the inserted row, so this test leaves nothing behind.
                s.RollbackTransaction();
                s.Close();
                // The final true makes the DATETIME be read as UTC and given back in local time,
                // as the expected value shows.
                DataSet single = dataAccess.ExecuteSQLQueryAsDataSet(TestDatabase.Credentials, "SELECT CAST('2020-01-15 12:00:00' AS DATETIME) AS At", "Times", true);
                Assert.Equal(new DateTime(2020, 1, 15, 12, 0, 0, DateTimeKind.Utc).ToLocalTime(), single.Tables["Times"].Rows[0]["At"]);
            }
        }

        [Fact]
        public void AProcedureSetsItsOutAndInOutParametersInTheTransaction()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                string name = TestDatabase.NewName("q");
                s.BeginTransaction();
                Insert(dataAccess, s, name, 4);
                Insert(dataAccess, s, name, 5);
                // pCount is output only and starts null; pTotal goes in as 100 and comes back
                // changed.
                DBParameter count = new DBParameter("pCount", null, DBParameterType.Out);
                DBParameter total = new DBParameter("pTotal", 100, DBParameterType.InOut);
                // The third argument names the parameter whose value is returned: pCount, set to 2
                // rows, while pTotal becomes 100 + 4 + 5 = 109.
                object result = dataAccess.ExecuteProcedure(s, "test$sumWidgets", "pCount",
                    new ArrayList { new DBParameter("pName", name), count, total });
                Assert.Equal(2, Convert.ToInt32(result));
                Assert.Equal(2, Convert.ToInt32(count.Value));
                Assert.Equal(109, Convert.ToInt32(total.Value));
                s.RollbackTransaction();
                s.Close();
            }
        }

        [Fact]
        public void AFunctionGivesItsReturnValue()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                int id = Insert(dataAccess, s, TestDatabase.NewName("q"), 42);
                s.Close();
                // A Return-type parameter receives the function's value, and naming it as the
                // result returns 42 as well.
                DBParameter returned = new DBParameter("result", null, DBParameterType.Return);
                object result = dataAccess.ExecuteProcedure(TestDatabase.Credentials, "test$widgetAmount", "result",
                    new ArrayList { returned, new DBParameter("pId", id) });
                Assert.Equal(42, Convert.ToInt32(result));
                Assert.Equal(42, Convert.ToInt32(returned.Value));
                // With no result name the call returns null.
                Assert.Null(dataAccess.ExecuteProcedure(TestDatabase.Credentials, "test$widgetAmount", null,
                    new ArrayList { new DBParameter("result", null, DBParameterType.Return), new DBParameter("pId", id) }));
            }
        }

        [Fact]
        public void GetNextGeneratedIdGivesNewIdsInARow()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = Connected(dataAccess);
                // The short name and the full type name reach one generator, so the second id
                // follows the first by one.
                int first = dataAccess.GetNextGeneratedId(s, "Widget");
                int second = dataAccess.GetNextGeneratedId(s, typeof(Widget).FullName);
                Assert.Equal(first + 1, second);
                // Generated ids lie above every existing id, including the negative ones this
                // class inserts.
                Assert.True(first > dataAccess.ExecuteSQLQueryAsUniqueResult<int>(s, "SELECT COALESCE(MAX(Id), 0) FROM Widget"));
                // An unmapped class name throws DataAccessException with GenerateIdentifierError.
                DataAccessException unknown = Assert.Throws<DataAccessException>(() => dataAccess.GetNextGeneratedId(s, "NoSuchClass"));
                Assert.Equal(DataAccessErrorCode.GenerateIdentifierError, unknown.ErrorCode);
                s.Close();
            }
        }
    }
}
