using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using BrariVan.Core.Credential;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        public DateTime ToStoredDateTime(DateTime localDateTime)
        {
            return ToStoredDateTime(localDateTime, false);
        }

        /// <summary>
        /// The stored form is UTC; with synchronizeWithServer it is moved to the database
        /// server's clock as well.
        /// </summary>
        public DateTime ToStoredDateTime(DateTime localDateTime, Boolean synchronizeWithServer)
        {
            DateTime stored = localDateTime.ToUniversalTime();
            if (synchronizeWithServer)
            {
                stored = stored.Add(GetServerClockOffset());
            }
            return stored;
        }

        public DateTime ToLocalDateTime(DateTime storedDateTime)
        {
            return ToLocalDateTime(storedDateTime, false);
        }

        /// <summary>
        /// The reverse of ToStoredDateTime: a stored value is UTC whatever its Kind says.
        /// </summary>
        public DateTime ToLocalDateTime(DateTime storedDateTime, Boolean synchronizeWithServer)
        {
            DateTime stored = DateTime.SpecifyKind(storedDateTime, DateTimeKind.Utc);
            if (synchronizeWithServer)
            {
                stored = stored.Subtract(GetServerClockOffset());
            }
            return stored.ToLocalTime();
        }

        /// <summary>
        /// The database server's UTC time, read on a connection of its own; this machine's local
        /// time of it when localized.
        /// </summary>
        public DateTime GetCurrentServerTime(bool localized)
        {
            DateTime serverTime;
            try
            {
                using (DbConnection connection = CreateConnection(Provider.SessionFactory, Provider.General.DefaultDBSessionPool.ConnectionString))
                {
                    connection.Open();
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "select " + DatabaseDialectHelper.GetSQLGetUtcDate();
                        serverTime = DateTime.SpecifyKind(Convert.ToDateTime(command.ExecuteScalar()), DateTimeKind.Utc);
                    }
                }
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
            return localized ? ToLocalDateTime(serverTime) : serverTime;
        }

        /// <summary>
        /// How far the database server's clock is ahead of this machine's.
        /// </summary>
        private TimeSpan GetServerClockOffset()
        {
            return GetCurrentServerTime(false) - DateTime.UtcNow;
        }

        /// <summary>
        /// Runs the begin procedure on a connected session's connection and records the activity
        /// on its DBConnection; a session not connected gets it in OnConnected.
        /// </summary>
        public void BeginAutoLogActivity(DBSession session)
        {
            SessionEntry entry = GetEntry(session);
            if (session.IsConnected)
            {
                RunAutoLogActivity(entry, DataAccessConstants.BeginAutoLogActivityStoredProcedure, DataAccessErrorCode.BeginAutoLogActivityError);
                session.DBConnection.ActivityId = session.ActivityId;
                session.DBConnection.ActivityTransactionId = session.ActivityTransactionId;
            }
        }

        public void EndAutoLogActivity(DBSession session)
        {
            SessionEntry entry = GetEntry(session);
            if (session.IsConnected)
            {
                RunAutoLogActivity(entry, DataAccessConstants.EndAutoLogActivityStoredProcedure, DataAccessErrorCode.EndAutoLogActivityError);
                session.DBConnection.ActivityId = 0;
                session.DBConnection.ActivityTransactionId = 0;
            }
        }

        private static void RunAutoLogActivity(SessionEntry entry, string procedureName, ErrorCode code)
        {
            DBSession s = entry.DBSession;
            ArrayList parameters = new ArrayList();
            parameters.Add(new DBParameter(DataAccessConstants.AutoLogActivityIdParameterName, s.ActivityId));
            parameters.Add(new DBParameter(DataAccessConstants.AutoLogActivityTransactionIdParameterName, s.ActivityTransactionId));
            parameters.Add(new DBParameter(DataAccessConstants.AutoLogPrincipalNameParameterName, s.AutoLogPrincipalName));
            try
            {
                RunProcedure(entry, procedureName, parameters);
            }
            catch (Exception e)
            {
                throw new DataAccessException(e, code);
            }
        }

        /// <summary>
        /// Sets the session's credential key as the security context of its connection, when the
        /// configuration or the session asks for one.
        /// </summary>
        private static void SetSecurityContext(SessionEntry entry)
        {
            if (NeedsSecurityContext(entry.DBSession))
            {
                RunSecurityContext(entry, DataAccessConstants.SetSecurityContextStoredProcedure, DataAccessErrorCode.SetCredentialError);
            }
        }

        private static void DropSecurityContext(SessionEntry entry)
        {
            if (NeedsSecurityContext(entry.DBSession))
            {
                RunSecurityContext(entry, DataAccessConstants.DropSecurityContextStoredProcedure, DataAccessErrorCode.DropCredentialError);
            }
        }

        private static bool NeedsSecurityContext(DBSession s)
        {
            return Provider.General.AlwaysSetSecurityContext
                || (Provider.General.EnableSecurityCredentials && s.Credentials != null)
                || s.ForceSetCredentials;
        }

        private static void RunSecurityContext(SessionEntry entry, string procedureName, ErrorCode code)
        {
            SecurityCredentials credentials = entry.DBSession.Credentials;
            ArrayList parameters = new ArrayList();
            parameters.Add(new DBParameter(DataAccessConstants.CredentialKeyParameterName, credentials == null ? null : credentials.CredentialKey));
            try
            {
                RunProcedure(entry, procedureName, parameters);
            }
            catch (Exception e)
            {
                throw new DataAccessException(e, code);
            }
        }

        /// <summary>
        /// Sets the security context and begins the session's auto-log activity, if it has one,
        /// on the connection just taken.
        /// </summary>
        partial void OnConnected(SessionEntry entry)
        {
            SetSecurityContext(entry);
            if (entry.DBSession.ActivityId != 0)
            {
                BeginAutoLogActivity(entry.DBSession);
            }
        }

        /// <summary>
        /// Ends the auto-log activity begun on the connection (failures are only logged, as
        /// DBSession.EndAutoLogActivity does) and drops the security context. The session keeps
        /// its activity, to begin it again when it next connects.
        /// </summary>
        partial void OnDisconnecting(SessionEntry entry)
        {
            DBConnection connection = entry.DBSession.DBConnection;
            if (connection != null && connection.ActivityId != 0)
            {
                try
                {
                    RunAutoLogActivity(entry, DataAccessConstants.EndAutoLogActivityStoredProcedure, DataAccessErrorCode.EndAutoLogActivityError);
                }
                catch (DataAccessException e)
                {
                    Log.Error(e, "Could not end auto log activity on the connection given back.");
                }
                connection.ActivityId = 0;
                connection.ActivityTransactionId = 0;
            }
            DropSecurityContext(entry);
        }
    }
}
