/*
 * Tests of date conversion and server time, and of what a session's Connect with an activity
 * writes to the database. DateTimeHelper and NullableDateTimeHelper store dates as UTC and convert
 * them back for ClientLocal, and _due is the field that NullableDateTimeHelper writes by name. The
 * second test reads SecurityContext and ChangeLogActivity rows, keyed by connection id and by a
 * fresh principal name, to see them created, ended and removed.
 */
using System;
using System.Data;

using BrariVan.Core.DataAccess;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// Dates and server time; the security context and auto-log activity on a session's
    /// connection. Run in a time zone other than UTC (TZ=America/New_York).
    /// </summary>
    public class DateTests
    {
        /// <summary>
        /// Target of the NullableDateTimeHelper below, found by its name on this instance; it holds
        /// the UTC value.
        /// </summary>
        private DateTime? _due;

        [Fact]
        public void DatesAreStoredAsUtcAndTheServerTimeIsThisMachinesTime()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                DateTime local = new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Local);
                DateTime utc = local.ToUniversalTime();
                Assert.True(local.Hour != utc.Hour, "the tests must run in a time zone other than UTC");

                DateTime stored = DateTime.MinValue;
                // With false, the local time is stored as its UTC equivalent and read back
                // unchanged; with true, the stored and read values need only fall within five
                // seconds of those.
                DateTimeHelper.Set(ref stored, local, DateTimeType.ClientLocal, false);
                Assert.Equal(utc, stored);
                Assert.Equal(local, DateTimeHelper.Get(stored, DateTimeType.ClientLocal, false));
                DateTimeHelper.Set(ref stored, local, DateTimeType.ClientLocal, true);
                Assert.InRange(stored, utc.AddSeconds(-5), utc.AddSeconds(5));
                Assert.InRange(DateTimeHelper.Get(stored, DateTimeType.ClientLocal, true), local.AddSeconds(-5), local.AddSeconds(5));

                NullableDateTimeHelper helper = new NullableDateTimeHelper(this, "_due");
                helper.Set(local, DateTimeType.ClientLocal);
                Assert.Equal(utc, _due);
                Assert.Equal(local, helper.Get(DateTimeType.ClientLocal));
                // Setting null clears the field, and a null reads back as null for both
                // ClientLocal and ClientUTC.
                helper.Set(null, DateTimeType.ClientLocal);
                Assert.Null(_due);
                Assert.Null(helper.Get(DateTimeType.ClientLocal));
                Assert.Null(helper.Get(DateTimeType.ClientUTC));
                Assert.Null(DateTimeHelper.NullableGet(null, DateTimeType.ClientLocal, false));
                Assert.Null(DateTimeHelper.NullableGet(null, DateTimeType.ClientUTC, false));

                // GetCurrentServerTime(false) is compared with UTC now and
                // GetCurrentServerTime(true) with local now, within five seconds either way.
                Assert.InRange(dataAccess.GetCurrentServerTime(false), DateTime.UtcNow.AddSeconds(-5), DateTime.UtcNow.AddSeconds(5));
                Assert.InRange(dataAccess.GetCurrentServerTime(true), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
            }
        }

        [Fact]
        public void AConnectedSessionCarriesItsCredentialKeyAndAutoLogActivity()
        {
            using (DataAccess dataAccess = TestDatabase.Open())
            {
                string principal = Guid.NewGuid().ToString();
                string activity = "select concat(ActivitySystemResourceId, '/', DbChangeLogTransactionId, '/', EndedAt is null) from ChangeLogActivity where PrincipalName = '" + principal + "'";
                DBSession s = dataAccess.OpenSession(TestDatabase.Credentials);
                // Connect with 42, 7 and the principal sets ActivityId to 42 and opens an activity
                // row for 42 and 7 with no end time, which is the 42/7/1 the query gives.
                s.Connect(42, 7, principal);
                // The connection id is read while connected so that the check after Disconnect can
                // still find the row by it.
                object connectionId = TestDatabase.Scalar(s.GetDatabaseConnection(), "select CONNECTION_ID()");
                Assert.Equal(TestDatabase.Credentials.CredentialKey, TestDatabase.Scalar(s.GetDatabaseConnection(), "select CredentialKey from SecurityContext where ConnectionId = CONNECTION_ID()"));
                Assert.Equal(42, s.DBConnection.ActivityId);
                Assert.Equal("42/7/1", TestDatabase.Scalar(activity));

                // Ending the activity sets EndedAt, so the last part of the result turns to 0.
                s.EndAutoLogActivity();
                Assert.Equal("42/7/0", TestDatabase.Scalar(activity));
                s.Disconnect();
                // Disconnecting removes the SecurityContext row for the connection id read
                // earlier.
                Assert.Equal(0L, Convert.ToInt64(TestDatabase.Scalar("select count(*) from SecurityContext where ConnectionId = " + connectionId)));
                s.Close();
            }
        }
    }
}
