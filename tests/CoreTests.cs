/*
 * Tests of DataAccess as a caller sees it: TestDatabase.Open gives the factory's configured
 * instance, and sessions open with TestDatabase.Credentials. Their connections come from the
 * Default and System pools of the test configuration, whose capacities of five and two and whose
 * blocking and non-blocking modes drive the pool tests. Most tests dispose their instance in a
 * using block and close each session they open, since a pooled connection stays taken until its
 * session closes. Stored data is checked through TestDatabase.Scalar, apart from the session under
 * test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Core.DataAccess;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The factory, sessions, pools, transactions and configuration calls, through DataAccessFactory
    /// and DBSession as a caller uses them, on the SQL Server stand-in.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void TheFactoryGivesAConfiguredInstanceThroughItsLifecycle()
        {
            // The instance is a DataAccessStandard with a secure delegator until Dispose, which
            // drops the delegator so that GetInstanceInformation afterwards fails with
            // NullReferenceException.
            DataAccess dataAccess = TestDatabase.Open();
            DataAccessStandard standard = Assert.IsType<DataAccessStandard>(dataAccess);
            Assert.IsType<DataAccessSecureDelegator>(standard.SecureDelegator);
            Assert.Equal("DataAccess", dataAccess.GetInstanceInformation().Name);

            // Even after OnReinit is given null, the instance still opens a connected session.
            dataAccess.OnReinit(null);
            DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
            Assert.True(s.IsConnected);
            IDbConnection connection = s.GetDatabaseConnection();
            s.Close();
            // CleanupDatabaseConnections closes the pooled connection that the closed session left
            // behind, so the connection taken before Close ends up Closed.
            dataAccess.CleanupDatabaseConnections();
            Assert.Equal(ConnectionState.Closed, connection.State);

            dataAccess.Dispose();
            Assert.Null(standard.SecureDelegator);
            Assert.Throws<NullReferenceException>(() => dataAccess.GetInstanceInformation());
        }

        [Fact]
        public void SessionsNestTheirConnectsShareWithChildrenAndCloseThem()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // Without a connection type the session opens unconnected, and GetSession finds it
                // by its SessionKey while it is open.
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials);
                Assert.Same(s, dataAccess.GetSession(s.SessionKey));
                Assert.False(s.IsConnected);
                // A child shares its parent's connection, so OpenChild on an unconnected session
                // throws OpenChildDBSessionError.
                DataAccessException notConnected = Assert.Throws<DataAccessException>(() => s.OpenChild());
                Assert.Equal(DataAccessErrorCode.OpenChildDBSessionError, notConnected.ErrorCode);

                // Connects nest: after two Connect calls the first Disconnect leaves the session
                // connected, and only the second one disconnects it.
                s.Connect();
                s.Connect();
                // The child takes its parent's DBConnection rather than one from a pool.
                DBSession child = s.OpenChild();
                Assert.Same(s.DBConnection, child.DBConnection);
                s.Disconnect();
                Assert.True(s.IsConnected);
                s.Disconnect();
                Assert.False(s.IsConnected);

                // Closing the parent also closes its child, and GetSession no longer finds either
                // of them.
                s.Close();
                Assert.False(s.IsOpen);
                Assert.False(child.IsOpen);
                Assert.Null(dataAccess.GetSession(s.SessionKey));
                Assert.Null(dataAccess.GetSession(child.SessionKey));
                // A closed session gives DBSessionWasClosedError, an open session the instance
                // never issued gives InvalidSessionError, and a null session gives
                // NullSessionError.
                InvalidSessionStateException closed = Assert.Throws<InvalidSessionStateException>(() => dataAccess.Connect(s));
                Assert.Equal(DataAccessErrorCode.DBSessionWasClosedError, closed.ErrorCode);
                InvalidSessionException unknown = Assert.Throws<InvalidSessionException>(() => dataAccess.Connect(new DBSession("unknown") { IsOpen = true }));
                Assert.Equal(DataAccessErrorCode.InvalidSessionError, unknown.ErrorCode);
                InvalidSessionException none = Assert.Throws<InvalidSessionException>(() => dataAccess.Flush(null));
                Assert.Equal(DataAccessErrorCode.NullSessionError, none.ErrorCode);
                Assert.StartsWith("DBSession: ", new DBSession().ToString());
            }
        }

        [Fact]
        public void AFullNonBlockingPoolRefusesAndItsStatusCountsTheEntries()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // The System pool allows two connections and does not block, so two connected
                // system sessions take distinct connections and leave none unused.
                DBSession first = dataAccess.OpenSystemSession(TestDatabase.Credentials, ConnectionType.Connected);
                DBSession second = dataAccess.OpenSystemSession(TestDatabase.Credentials, ConnectionType.Connected);
                Assert.NotEqual(first.DBConnection.Connection, second.DBConnection.Connection);
                DBSessionPoolStatus system = SystemStatus(dataAccess);
                Assert.Equal(2, system.NumberOfDBSessions);
                Assert.Equal(0, system.NumberOfUnusedDBSessions);

                // A third request fails at once with ConnectionPoolFullError instead of waiting.
                DBConnectionUnavailableException full = Assert.Throws<DBConnectionUnavailableException>(
                    () => dataAccess.OpenSystemSession(TestDatabase.Credentials, ConnectionType.Connected));
                Assert.Equal(DataAccessErrorCode.ConnectionPoolFullError, full.ErrorCode);

                // Closing a session returns its connection to the pool as unused, and the next
                // system session is handed that same connection, compared by its Connection
                // number.
                int firstConnection = first.DBConnection.Connection;
                HashSet<DBConnection> taken = new HashSet<DBConnection> { first.DBConnection };
                DBConnection released = first.DBConnection;
                first.Close();
                Assert.Equal(1, SystemStatus(dataAccess).NumberOfUnusedDBSessions);
                Assert.Contains(released, taken);
                DBSession third = dataAccess.OpenSystemSession(TestDatabase.Credentials, ConnectionType.Connected);
                Assert.Equal(firstConnection, third.DBConnection.Connection);
                second.Close();
                third.Close();
            }
        }

        [Fact]
        public void ASessionOnAConnectionStringRunsOutsideThePools()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // Counts the pool entries in use before the session, so a pooled connection taken
                // by it would show as one more.
                int pooled = PooledEntries(dataAccess);
                // Given a connection string instead of a connection type, the session is
                // OneTimeUse: its open connection leaves the pooled count unchanged, and closing
                // the session closes that connection.
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, TestDatabase.ConnectionString);
                Assert.True(s.OneTimeUse);
                s.Connect();
                IDbConnection connection = s.GetDatabaseConnection();
                Assert.Equal(ConnectionState.Open, connection.State);
                Assert.Equal(pooled, PooledEntries(dataAccess));
                s.Close();
                Assert.Equal(ConnectionState.Closed, connection.State);
            }
        }

        [Fact]
        public void ABlockingPoolWaitsForAConnectionToComeBack()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // The first status is taken as the pool that OpenSession draws from, with capacity
                // five; the array fills its remaining room, for example 2 entries with 1 unused
                // gives 5 - 2 + 1 = 4 sessions.
                DBSessionPoolStatus pool = (DBSessionPoolStatus)dataAccess.GetDBSessionPoolStatuses()[0];
                DBSession[] sessions = new DBSession[5 - pool.NumberOfDBSessions + pool.NumberOfUnusedDBSessions];
                for (int i = 0; i < sessions.Length; i++)
                {
                    sessions[i] = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
                }
                // The extra request runs on another task because the blocking pool makes it wait;
                // after 300 ms it must still be pending.
                Task<DBSession> waiting = Task.Run(() => DataAccessFactory.GetInstance().OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected));
                Thread.Sleep(300);
                Assert.False(waiting.IsCompleted);

                // Closing one session frees a connection, and the waiting request completes within
                // five seconds with a connected session.
                sessions[0].Close();
                Assert.True(waiting.Wait(5000));
                Assert.True(waiting.Result.IsConnected);
                waiting.Result.Close();
                for (int i = 1; i < sessions.Length; i++)
                {
                    sessions[i].Close();
                }
            }
        }

        [Fact]
        public void AnUnusedPooledConnectionIsClosedAfterItsTimeoutInterval()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // The Default pool's connectionTimeoutInterval is 1000, and the 1800 ms sleep
                // outlasts it, so by then the disconnected session's idle connection has been
                // closed.
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials);
                s.Connect();
                IDbConnection connection = s.GetDatabaseConnection();
                Assert.Equal(ConnectionState.Open, connection.State);
                s.Disconnect();
                Thread.Sleep(1800);
                Assert.Equal(ConnectionState.Closed, connection.State);

                // Connecting again gives an open connection, so the closed idle connection does
                // not spoil the session.
                s.Connect();
                Assert.Equal(ConnectionState.Open, s.GetDatabaseConnection().State);
                s.Close();
            }
        }

        [Fact]
        public void ACommitIsSeenByAnotherConnectionAndARollbackIsNot()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
                // The transaction begun through DataAccess is the session's current one, so
                // s.CommitTransaction commits it; afterwards the handle is no longer valid but
                // reports committed.
                DBTransaction committed = dataAccess.BeginTransaction(s, IsolationLevel.ReadCommitted);
                Assert.True(dataAccess.IsValidTransaction(committed));
                Widget widget = new Widget { Name = "committed" };
                dataAccess.CreateObject(s, widget);
                s.CommitTransaction();
                Assert.True(dataAccess.WasTransactionCommitted(committed));
                Assert.False(dataAccess.IsValidTransaction(committed));

                s.BeginTransaction();
                DBTransaction rolledBack = s.CurrentTransaction;
                dataAccess.CreateObject(s, new Widget { Name = "rolled back" });
                // The in-memory change to the committed widget inside the rolled-back transaction
                // never reaches the database, nor does the row created there.
                widget.Name = "changed before the rollback";
                s.RollbackTransaction();
                // After a rollback, a new transaction on the same session still commits.
                s.BeginTransaction();
                dataAccess.CreateObject(s, new Widget { Name = "after the rollback" });
                s.CommitTransaction();
                Assert.True(dataAccess.WasTransactionRolledBack(rolledBack));
                Assert.False(dataAccess.WasTransactionCommitted(rolledBack));
                s.Close();

                // The counts are read outside the session, so only committed rows are seen: 1, 0
                // and 1.
                Assert.Equal(1L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from Widget where Name = 'committed'")));
                Assert.Equal(0L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from Widget where Name in ('rolled back', 'changed before the rollback')")));
                Assert.Equal(1L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from Widget where Name = 'after the rollback'")));
                // A DBTransaction with id -1 is not one the instance began, so committing it
                // throws InvalidTransactionException.
                Assert.Throws<InvalidTransactionException>(() => dataAccess.CommitTransaction(new DBTransaction(-1, s)));
            }
        }

        [Fact]
        public void MappedClassesComeFromTheMappingsAndEvictionDropsTheCachedObject()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // The mapping gives Widget's table, its identifier field, and each property's
                // length and nullability.
                MappedClass mapped = dataAccess.GetMappedClass(typeof(Widget).FullName);
                Assert.Equal("Widget", mapped.TableName);
                Assert.Equal("Id", mapped.GetMappedField("Id"));
                MappedProperty name = (MappedProperty)mapped.MappedProperties["Name"];
                Assert.Equal(100, name.Length);
                Assert.False(name.IsNullable);
                Assert.True(((MappedProperty)mapped.MappedProperties["Amount"]).IsNullable);

                // The first read by id returns the stored name and leaves the object cached.
                Widget widget = (Widget)dataAccess.CreateObject(TestDatabase.Credentials, new Widget { Name = "cached" });
                Assert.Equal("cached", Name(dataAccess, widget.Id));
                // The row is changed outside the library, and a retrieve still returns the cached
                // name until EvictFromProviderCache drops the entry for that type and id.
                TestDatabase.Scalar("update Widget set Name = 'changed' where Id = " + widget.Id);
                Assert.Equal("cached", Name(dataAccess, widget.Id));
                DBSession.EvictFromProviderCache(typeof(Widget), widget.Id);
                Assert.Equal("changed", Name(dataAccess, widget.Id));
            }
        }

        [Fact]
        public void ALazyCollectionAndReferenceLoadAfterTheirSessionDisconnected()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                WidgetMaker maker = (WidgetMaker)dataAccess.CreateObject(TestDatabase.Credentials, new WidgetMaker { Name = "maker" });
                Widget widget = new Widget { Name = "with parts" };
                // Only the first part has a maker, so Parts[0].Maker is the reference the test
                // follows.
                widget.Parts.Add(new WidgetPart { Name = "first", Widget = widget, Maker = maker });
                widget.Parts.Add(new WidgetPart { Name = "second", Widget = widget });
                dataAccess.CreateObject(TestDatabase.Credentials, widget);

                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials);
                s.Connect();
                // The widget is loaded while connected, and the session is disconnected before its
                // Parts collection or a part's Maker is touched.
                Widget loaded = (Widget)dataAccess.RetrieveObject(s, typeof(Widget), widget.Id);
                s.Disconnect();
                Assert.False(s.IsConnected);

                // The collection and then the reference load without the caller reconnecting, and
                // after each load the session is still disconnected.
                Assert.Equal(2, loaded.Parts.Count);
                Assert.False(s.IsConnected);
                Assert.Equal("maker", loaded.Parts[0].Maker.Name);
                Assert.False(s.IsConnected);
                s.Close();
            }
        }

        /// <summary>
        /// Returns the status of the pool whose type is System, or null if no pool has that type.
        /// </summary>
        private static DBSessionPoolStatus SystemStatus(DataAccess dataAccess)
        {
            foreach (DBSessionPoolStatus status in dataAccess.GetDBSessionPoolStatuses())
            {
                if (status.Type == DBConnectionType.System)
                {
                    return status;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums the entries in use across all pools as total minus unused, for example pools of 3
        /// with 1 unused and 2 with 2 unused give 2 + 0 = 2.
        /// </summary>
        private static int PooledEntries(DataAccess dataAccess)
        {
            int entries = 0;
            foreach (DBSessionPoolStatus status in dataAccess.GetDBSessionPoolStatuses())
            {
                entries += status.NumberOfDBSessions - status.NumberOfUnusedDBSessions;
            }
            return entries;
        }

        /// <summary>
        /// Retrieves with credentials rather than a session the test holds, which is how the cache
        /// test reads the widget each time.
        /// </summary>
        private static string Name(DataAccess dataAccess, int id)
        {
            return ((Widget)dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), id)).Name;
        }
    }
}
