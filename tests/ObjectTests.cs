/*
 * Drives objects through DataAccess against a live database in the two calling forms: with an open
 * DBSession, where writes wait for SaveChanges or a commit, and with credentials alone, where each
 * call stands on its own and its effect is visible at once. Column reads state back through
 * TestDatabase.Scalar, which the assertions show runs outside the session, so it only sees what
 * the session has written out. Row-level security refusals, filtered and paged retrieval, batched
 * id retrieval and pessimistic locks are checked the same way on freshly named widgets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BrariVan.Core.DataAccess;
using BrariVan.Utility.Filter;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// Objects, retrieval and pessimistic locks in both forms, on widgets of a name each test
    /// makes; the row-level security triggers of schema.1.security.sql refuse names they mark.
    /// </summary>
    public class ObjectTests
    {
        /// <summary>
        /// The delete assertions expect null here once the row is gone.
        /// </summary>
        private static object Column(string column, int id)
        {
            return TestDatabase.Scalar("SELECT " + column + " FROM Widget WHERE Id = " + id);
        }

        /// <summary>
        /// How many SELECTs the session's connection has run.
        /// </summary>
        private static long Selects(DataAccess dataAccess, DBSession s)
        {
            // The count is read on the session's own connection, because the MySQL session status
            // counter covers only the connection it is read on.
            using (IDbCommand command = dataAccess.GetConnection(s).CreateCommand())
            {
                command.CommandText = "SHOW SESSION STATUS LIKE 'Com_select'";
                using (IDataReader reader = command.ExecuteReader())
                {
                    reader.Read();
                    // Column 1 of the status row holds the value; column 0 holds the variable
                    // name.
                    return Convert.ToInt64(reader.GetValue(1));
                }
            }
        }

        [Fact]
        public void ObjectsAreCreatedReadUpdatedAndDeletedInTheCallersSession()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
                // Inside the open transaction the new row already has an id but is not yet visible
                // from outside, so the count below is 0 until the commit.
                s.BeginTransaction();
                Widget widget = (Widget)dataAccess.CreateObject(s, new Widget { Name = TestDatabase.NewName("o"), Amount = 1 });
                Assert.NotEqual(0, widget.Id);
                Assert.Equal(0L, Convert.ToInt64(TestDatabase.Scalar("SELECT COUNT(*) FROM Widget WHERE Id = " + widget.Id)));
                s.CommitTransaction();
                Assert.Equal(widget.Name, Column("Name", widget.Id));

                widget.Amount = 2;
                // The change is only written once SaveChanges is called.
                dataAccess.UpdateObject(s, widget);
                s.SaveChanges();
                Assert.Equal(2, Convert.ToInt32(Column("Amount", widget.Id)));

                // The row is changed behind the session's back; RefreshObject reloads it so the
                // object shows 3.
                TestDatabase.Scalar("UPDATE Widget SET Amount = 3 WHERE Id = " + widget.Id);
                dataAccess.RefreshObject(s, widget);
                Assert.Equal(3, widget.Amount);
                // Retrieving an id the session already holds returns that same instance.
                Assert.Same(widget, dataAccess.RetrieveObject(s, typeof(Widget), widget.Id));

                dataAccess.DeleteObject(s, widget);
                s.SaveChanges();
                Assert.Null(Column("Name", widget.Id));
                s.Close();
            }
        }

        [Fact]
        public void ObjectsAreCreatedReadUpdatedAndDeletedWithCredentials()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // Each credentials call commits its own work, so the row is readable straight
                // after without SaveChanges.
                Widget widget = (Widget)dataAccess.CreateObject(TestDatabase.Credentials, new Widget { Name = TestDatabase.NewName("o"), Amount = 1 });
                Assert.Equal(widget.Name, Column("Name", widget.Id));

                Widget read = (Widget)dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id);
                Assert.Equal(widget.Name, read.Name);
                read.Amount = 5;
                dataAccess.UpdateObject(TestDatabase.Credentials, read);
                Assert.Equal(5, Convert.ToInt32(Column("Amount", widget.Id)));

                // CreateAndLoadObject fills the given instance, found by its Id, with the stored
                // values.
                Widget loaded = (Widget)dataAccess.CreateAndLoadObject(TestDatabase.Credentials, new Widget { Id = widget.Id });
                Assert.Equal(widget.Name, loaded.Name);
                Assert.Equal(5, loaded.Amount);
                loaded.Amount = 6;
                dataAccess.PersistObject(TestDatabase.Credentials, loaded);
                Assert.Equal(6, Convert.ToInt32(Column("Amount", widget.Id)));

                dataAccess.DeleteObject(TestDatabase.Credentials, loaded);
                Assert.Null(Column("Name", widget.Id));
                // Once deleted, retrieval throws ObjectNotFoundException with NoObjectFoundError
                // rather than returning null.
                ObjectNotFoundException missing = Assert.Throws<ObjectNotFoundException>(
                    () => dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id));
                Assert.Equal(DataAccessErrorCode.NoObjectFoundError, missing.ErrorCode);
            }
        }

        [Fact]
        public void RowLevelSecurityErrorsBecomeSecurityExceptions()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                // Each name prefix is refused by one trigger and surfaces as its own exception
                // type with a matching error code.
                CreateSecurityException create = Assert.Throws<CreateSecurityException>(() => dataAccess.CreateObject(
                    TestDatabase.Credentials, new Widget { Name = "forbidden-create" + TestDatabase.NewName("o") }));
                Assert.Equal(DataAccessErrorCode.CreateSecurityError, create.ErrorCode);

                string name = "forbidden-delete" + TestDatabase.NewName("o");
                // This name passes the create trigger but is marked for the delete one.
                Widget widget = (Widget)dataAccess.CreateObject(TestDatabase.Credentials, new Widget { Name = name });
                widget.Name = "forbidden-update" + TestDatabase.NewName("o");
                UpdateSecurityException update = Assert.Throws<UpdateSecurityException>(
                    () => dataAccess.UpdateObject(TestDatabase.Credentials, widget));
                Assert.Equal(DataAccessErrorCode.UpdateSecurityError, update.ErrorCode);

                // Restores the stored name, since the refused update left the row unchanged, so
                // only the delete is refused.
                widget.Name = name;
                DeleteSecurityException delete = Assert.Throws<DeleteSecurityException>(
                    () => dataAccess.DeleteObject(TestDatabase.Credentials, widget));
                Assert.Equal(DataAccessErrorCode.DeleteSecurityError, delete.ErrorCode);
                // The refused delete leaves the row in place.
                Assert.Equal(name, Column("Name", widget.Id));
            }
        }

        [Fact]
        public void RetrieveObjectsFiltersOrdersAndPages()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                string name = TestDatabase.NewName("o");
                // Amounts 3, 1, 5, 2, 4 under one name; the Amount > 1 filter drops the 1.
                foreach (int amount in new[] { 3, 1, 5, 2, 4 })
                {
                    dataAccess.CreateObject(TestDatabase.Credentials, new Widget { Name = name, Amount = amount });
                }
                IList parameters = new ArrayList { new EqualParameter("Name", name), new GreaterThanParameter("Amount", 1) };
                IList orders = new ArrayList { new Order("Amount", Order.Descending) };
                Func<IList, int[]> amounts = list => list.Cast<Widget>().Select(w => w.Amount.Value).ToArray();

                // Descending gives 5, 4, 3, 2; a limit of 2 keeps 5, 4; adding an offset of 2
                // skips to 3, 2.
                Assert.Equal(new[] { 5, 4, 3, 2 }, amounts(dataAccess.RetrieveObjects(TestDatabase.Credentials, typeof(Widget), parameters, orders)));
                Assert.Equal(new[] { 5, 4 }, amounts(dataAccess.RetrieveObjects(TestDatabase.Credentials, typeof(Widget), parameters, orders, 2)));
                Assert.Equal(new[] { 3, 2 }, amounts(dataAccess.RetrieveObjects(TestDatabase.Credentials, typeof(Widget), parameters, orders, 2, 2)));
                orders = new ArrayList { new Order("Amount", Order.Ascending) };
                // Ascending, the filtered set is 2, 3, 4, 5, so the same page gives 4, 5.
                Assert.Equal(new[] { 4, 5 }, amounts(dataAccess.RetrieveObjects(TestDatabase.Credentials, typeof(Widget), parameters, orders, 2, 2)));
            }
        }

        [Fact]
        public void RetrieveObjectsAsksForIdsInBatches()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials, false, ConnectionType.Connected);
                List<int> ids = new List<int>();
                for (int i = 0; i < 5; i++)
                {
                    ids.Add(((Widget)dataAccess.CreateObject(s, new Widget { Name = TestDatabase.NewName("o") })).Id);
                }
                // Writes the five creates out so the retrieval below has rows to find.
                s.SaveChanges();

                long before = Selects(dataAccess, s);
                // Five ids in batches of two take three SELECTs (2, 2, 1); the ids are compared
                // after sorting.
                IList widgets = dataAccess.RetrieveObjects(s, typeof(Widget), ids, 2);
                Assert.Equal(3, Selects(dataAccess, s) - before);
                Assert.Equal(ids, widgets.Cast<Widget>().Select(w => w.Id).OrderBy(id => id));

                before = Selects(dataAccess, s);
                widgets = dataAccess.RetrieveObjects(s, typeof(Widget), ids);
                // Without a batch size the same five ids take two SELECTs by the status counter.
                Assert.Equal(2, Selects(dataAccess, s) - before);
                Assert.Equal(5, widgets.Count);
                s.Close();
            }
        }

        [Fact]
        public void ALockIsTakenRefusedToAnotherAndReleased()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                Widget widget = (Widget)dataAccess.CreateObject(TestDatabase.Credentials, new Widget { Name = TestDatabase.NewName("o") });

                // Retrieving with a user name takes the lock: LockedBy is written, and WasLocked
                // is false because no one held it before.
                Widget locked = (Widget)dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id, "alice");
                Assert.True(locked.IsCurrentlyLocked);
                Assert.False(locked.WasLocked);
                Assert.Equal("alice", Column("LockedBy", widget.Id));
                // A second retrieval by the same user succeeds and reports the lock as already its
                // own.
                locked = (Widget)dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id, "alice");
                Assert.True(locked.WasLocked);
                Assert.True(locked.WasAlreadyLockedBySelf);
                Assert.False(locked.IsLockedByAnother("alice"));
                Assert.True(locked.IsLockedByAnother("bob"));
                // IsLockedByAnother works on LockedBy alone, without any database read.
                LockablePersistentObject plain = new LockablePersistentObject { LockedBy = "alice" };
                Assert.False(plain.IsLockedByAnother("alice"));
                Assert.True(plain.IsLockedByAnother("bob"));

                // Another user is refused with PessimisticLockException, and the stored holder
                // stays alice.
                PessimisticLockException refused = Assert.Throws<PessimisticLockException>(
                    () => dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id, "bob"));
                Assert.Equal(DataAccessErrorCode.EntityLockError, refused.ErrorCode);
                Assert.Equal("alice", Column("LockedBy", widget.Id));

                // UnlockObject clears LockedBy to NULL, after which bob can take the lock.
                dataAccess.UnlockObject(TestDatabase.Credentials, typeof(Widget), widget.Id);
                Assert.Equal(DBNull.Value, Column("LockedBy", widget.Id));
                dataAccess.RetrieveObject(TestDatabase.Credentials, typeof(Widget), widget.Id, "bob");
                Assert.Equal("bob", Column("LockedBy", widget.Id));
            }
        }
    }
}
