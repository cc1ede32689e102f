/*
 * Exposes the full DataAccess surface but holds no data logic: almost every override passes its
 * arguments unchanged to the object in SecureDelegator and returns that object's result. The
 * delegator has to be assigned through the SecureDelegator property before any forwarding member
 * runs; otherwise the call throws a NullReferenceException. OnInit stores only the credentials,
 * and the other lifecycle overrides pass their events on to the delegator. Dispose clears the
 * delegator, credentials and observer, so later forwarding calls fail until a new delegator is
 * set. Two static flags keep repeated release and dispose failures from flooding the log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common;
using BrariVan.Utility.CodeGeneration;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Tells the debugger to treat these members as non-user code, so stepping passes over the thin
    /// forwarding layer.
    /// </summary>
    [DebuggerNonUserCode()]

    public class DataAccessInterceptor : DataAccess
    {
        #region Properties

        /// <summary>
        /// Filled by OnInit from its initData and cleared by Dispose; the forwarding methods take
        /// credentials from their own arguments instead.
        /// </summary>
        private SecurityCredentials _credentials;

        /// <summary>
        /// Static, so one flag is shared by every instance. True means the next failure in
        /// OnRelease is logged. A failure logs once and sets it false, and a success sets it true
        /// again, so three failures in a row produce one warning.
        /// </summary>
        private static bool _logOnReleaseError = true;

        /// <summary>
        /// Works like the release flag but for Dispose, and is likewise shared by every instance.
        /// </summary>
        private static bool _logOnDisposeError = true;

        /// <summary>
        /// Target of every forwarding call; null until the setter is used and null again after
        /// Dispose.
        /// </summary>
        private IDataAccessSecureDelegator _secureDelegator;

        /// <summary>
        /// Backing store for Observer; besides that property, only Dispose touches it, setting it
        /// to null.
        /// </summary>
        private AbstractDataAccessObserver _observer;

        /// <summary>
        /// Not filled by OnInit or any constructor here, so whoever builds the interceptor must set
        /// it before use.
        /// </summary>
        public IDataAccessSecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            set { _secureDelegator = value; }
        }

        /// <summary>
        /// Always reads "N/A"; the setter discards the value, so reading after a write still
        /// returns "N/A".
        /// </summary>
        public override string Host
        {
            get { return "N/A"; }
            set { }
        }

        /// <summary>
        /// Always reads -1, whatever was assigned, as the setter stores nothing.
        /// </summary>
        public override int Port
        {
            get { return -1; }
            set { }
        }

        #endregion Properties

        #region Methods
        
        #region CRUD - Create

        /// <summary>
        /// Each operation comes in a SecurityCredentials form and a DBSession form; both are passed
        /// through as given, and the interceptor itself neither checks credentials nor opens
        /// sessions.
        /// </summary>
        public override object CreateObject(SecurityCredentials credentials, object o)
        {
            return SecureDelegator.CreateObject(credentials, o);
        }

        public override object CreateObject(DBSession s, object o)
        {
            return SecureDelegator.CreateObject(s, o);
        }

        public override object CreateAndLoadObject(SecurityCredentials credentials, object o)
        {
            return SecureDelegator.CreateAndLoadObject(credentials, o);
        }

        public override object CreateAndLoadObject(DBSession s, object o)
        {
            return SecureDelegator.CreateAndLoadObject(s, o);
        }

        #endregion CRUD - Create
        
        #region CRUD - Persist and Merge

        public override void PersistObject(SecurityCredentials credentials, object o)
        {
            SecureDelegator.PersistObject(credentials, o);
        }

        public override void PersistObject(DBSession s, object o)
        {
            SecureDelegator.PersistObject(s, o);
        }

        #endregion CRUD - Persist and Merge

        #region CRUD - Read

        public override object RetrieveObject(SecurityCredentials credentials, Type type, object id)
        {
            return SecureDelegator.RetrieveObject(credentials, type, id);
        }

        public override object RetrieveObject(DBSession s, Type type, object id)
        {
            return SecureDelegator.RetrieveObject(s, type, id);
        }

        /// <summary>
        /// The lockIdentifier string reaches the delegator untouched; whatever locking it drives,
        /// and its release through UnlockObject, happens there.
        /// </summary>
        public override object RetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier)
        {
            return SecureDelegator.RetrieveObject(credentials, type, id, lockIdentifier);
        }

        public override object RetrieveObject(DBSession s, Type type, object id, string lockIdentifier)
        {
            return SecureDelegator.RetrieveObject(s, type, id, lockIdentifier);
        }

        public override void RefreshObject(DBSession s, object o)
        {
            SecureDelegator.RefreshObject(s, o);
        }

        public override void UnlockObject(SecurityCredentials credentials, Type type, object id)
        {
            SecureDelegator.UnlockObject(credentials, type, id);
        }

        public override void UnlockObject(DBSession s, Type type, object id)
        {
            SecureDelegator.UnlockObject(s, type, id);
        }

        public override IList RetrieveObjects(SecurityCredentials credentials, Type type)
        {
            return SecureDelegator.RetrieveObjects(credentials, type);
        }

        public override IList RetrieveObjects(DBSession s, Type type)
        {
            return SecureDelegator.RetrieveObjects(s, type);
        }

        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders)
        {
            return SecureDelegator.RetrieveObjects(credentials, type, parameters, orders);
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, IList orders)
        {
            return SecureDelegator.RetrieveObjects(s, type, parameters, orders);
        }

        /// <summary>
        /// pageSize and pageNum are not validated here, so zero or negative values reach the
        /// delegator exactly as given.
        /// </summary>
        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, 
            IList orders, int pageSize)
        {
            return SecureDelegator.RetrieveObjects(credentials, type, 
                parameters, orders, pageSize);
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, 
            IList orders, int pageSize)
        {
            return SecureDelegator.RetrieveObjects(s, type, 
                parameters, orders, pageSize);
        }

        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, 
            IList orders, int pageSize, int pageNum)
        {
            return SecureDelegator.RetrieveObjects(credentials, type, 
                parameters, orders, pageSize, pageNum);
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, 
            IList orders, int pageSize, int pageNum)
        {
            return SecureDelegator.RetrieveObjects(s, type, 
                parameters, orders, pageSize, pageNum);
        }

        /// <summary>
        /// Retrieval by a list of integer ids has only a DBSession form.
        /// </summary>
        public override IList RetrieveObjects(DBSession s, Type type, List<int> ids)
        {
            return SecureDelegator.RetrieveObjects(s, type, ids);
        }

        /// <summary>
        /// batchSize is forwarded without any range check.
        /// </summary>
        public override IList RetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize)
        {
            return SecureDelegator.RetrieveObjects(s, type, ids, batchSize);
        }

        #endregion CRUD - Read

        #region CRUD - Update

        public override void UpdateObject(SecurityCredentials credentials, object o)
        {
            SecureDelegator.UpdateObject(credentials, o);
        }

        public override void UpdateObject(DBSession s, object o)
        {
            SecureDelegator.UpdateObject(s, o);
        }

        #endregion CRUD - Update

        #region CRUD - Delete

        public override void DeleteObject(SecurityCredentials credentials, object o)
        {
            SecureDelegator.DeleteObject(credentials, o);
        }

        public override void DeleteObject(DBSession s, object o)
        {
            SecureDelegator.DeleteObject(s, o);
        }

        /// <summary>
        /// The hql text goes to the delegator unmodified.
        /// </summary>
        public override void DeleteObjects(SecurityCredentials credentials, string hql)
        {
            SecureDelegator.DeleteObjects(credentials, hql);
        }

        public override void DeleteObjects(DBSession s, string hql)
        {
            SecureDelegator.DeleteObjects(s, hql);
        }

        #endregion CRUD - Delete

        #region Merge

        public override object Merge(DBSession s, object o)
        {
            return SecureDelegator.Merge(s, o);
        }

        #endregion Merge

        #region Additional Methods

        public override void Attach(DBSession s, object o)
        {
            SecureDelegator.Attach(s, o);
        }

        public override void Attach(DBSession s, IEnumerable objects)
        {
            SecureDelegator.Attach(s, objects);
        }

        public override void Detach(DBSession s, object o)
        {
            SecureDelegator.Detach(s, o);
        }

        public override void Detach(DBSession s, IEnumerable objects)
        {
            SecureDelegator.Detach(s, objects);
        }

        public override void Clear(DBSession s)
        {
            SecureDelegator.Clear(s);
        }

        #endregion Additional Methods

        #region Batch Methods

        /// <summary>
        /// Returns the delegator's integer result as is.
        /// </summary>
        public override int BatchUpdate(SecurityCredentials credentials, string sql, Type type)
        {
            return SecureDelegator.BatchUpdate(credentials, sql, type);
        }

        public override int BatchUpdate(DBSession s, string sql, Type type)
        {
            return SecureDelegator.BatchUpdate(s, sql, type);
        }

        public override object ExecuteProcedure(SecurityCredentials credentials, string name
            , string returnParameterName, IList parameters)
        {
            return SecureDelegator.ExecuteProcedure(credentials, name
                , returnParameterName, parameters);
        }

        /// <summary>
        /// C# takes optional-argument defaults from the declaration the caller compiled against, so
        /// a call through a DataAccess reference uses the base default for setSecurityContext, not
        /// the true written here.
        /// </summary>
        public override object ExecuteProcedure(DBSession s, string name
            , string returnParameterName, IList parameters,  bool setSecurityContext = true)
        {
            return SecureDelegator.ExecuteProcedure(s, name
                , returnParameterName, parameters, setSecurityContext);
        }

        #endregion Batch Methods

        #region Query Methods

        public override IList ExecuteQuery(SecurityCredentials credentials, string queryString, IList parms)
        {
            return SecureDelegator.ExecuteQuery(credentials, queryString, parms);
        }

        public override IList ExecuteQuery(DBSession s, string queryString, IList parms)
        {
            return SecureDelegator.ExecuteQuery(s, queryString, parms);
        }

        public override int ExecuteSQLQuery(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQuery(s, sql);
        }

        /// <summary>
        /// The generic overloads pass their type argument straight through, so T is resolved by the
        /// delegator.
        /// </summary>
        public override T ExecuteSQLQueryAsUniqueResult<T>(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsUniqueResult<T>(s, sql);
        }

        public override T ExecuteSQLQueryAsUniqueResult<T>(SecurityCredentials credentials, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsUniqueResult<T>(credentials, sql);
        }

        public override IList ExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsCollectionWithAliases(s, sql);
        }

        public override IList<T> ExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsEntityCollection<T>(s, sql);
        }

        public override IList ExecuteSQLQueryAsCollection(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsCollection(s, sql);
        }

        public override IList ExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsCollection(credentials, sql);
        }

        public override IList<TResult> ExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql)
        {
            return SecureDelegator.ExecuteSQLQueryAsCollection<TResult>(s, sql);
        }

        /// <summary>
        /// convertUtcToLocal defaults to false here; as with any optional parameter, a call through
        /// the base type uses the base declaration's default.
        /// </summary>
        public override DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false)
        {
            return SecureDelegator.ExecuteSQLQueryAsDataSet(s, sql, tableName, convertUtcToLocal);
        }

        public override DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false)
        {
            return SecureDelegator.ExecuteSQLQueryAsDataSet(credentials, sql, tableName, convertUtcToLocal);
        }

        /// <summary>
        /// The tables array is handed over as the same reference, without copying or checking.
        /// </summary>
        public override DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            return SecureDelegator.ExecuteSQLQueryAsDataSet(s, sql, tables, convertUtcToLocal);
        }

        public override DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            return SecureDelegator.ExecuteSQLQueryAsDataSet(credentials, sql, tables, convertUtcToLocal);
        }

        public override IList ExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms)
        {
            return SecureDelegator.ExecuteNamedQuery(credentials, queryName, parms);
        }

        public override IList ExecuteNamedQuery(DBSession s, string queryName, IList parms)
        {
            return SecureDelegator.ExecuteNamedQuery(s, queryName, parms);
        }

        #endregion Query Methods

        #region Key Methods

        /// <summary>
        /// Exists only in a DBSession form, so generating an id needs an open session.
        /// </summary>
        public override int GetNextGeneratedId(DBSession session, string tableIdentifier)
        {
            return SecureDelegator.GetNextGeneratedId(session, tableIdentifier);
        }

        #endregion Key Methods

        #region Session Methods

        /// <summary>
        /// Returned sessions are not recorded here; closing them through CloseSession is left to
        /// whoever opened them.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials)
        {
            return SecureDelegator.OpenSession(credentials);
        }

        public override DBSession OpenSystemSession(SecurityCredentials credentials)
        {
            return SecureDelegator.OpenSystemSession(credentials);
        }

        public override DBSession OpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType)
        {
            return SecureDelegator.OpenSystemSession(credentials, connectionType);
        }

        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse)
        {
            return SecureDelegator.OpenSession(credentials, oneTimeUse);
        }

        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString)
        {
            return SecureDelegator.OpenSession(credentials, oneTimeUse, connectionString);
        }

        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse,
            ConnectionType connectionType)
        {
            return SecureDelegator.OpenSession(credentials, oneTimeUse, connectionType);
        }

        /// <summary>
        /// The parent session is passed along unchanged beside the connection type and the
        /// oneTimeUse flag.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, 
            ConnectionType connectionType, DBSession parent)
        {
           return SecureDelegator.OpenSession(credentials, oneTimeUse, connectionType, 
               parent);
        }

        public override void CloseSession(DBSession s)
        {
            SecureDelegator.CloseSession(s);
        }

        /// <summary>
        /// performFlush goes to the delegator as given; the one-argument overload leaves that
        /// choice to the delegator.
        /// </summary>
        public override void CloseSession(DBSession s, bool performFlush)
        {
            SecureDelegator.CloseSession(s, performFlush);
        }

        public override void Connect(DBSession s)
        {
            SecureDelegator.Connect(s);
        }

        public override void Disconnect(DBSession s)
        {
            SecureDelegator.Disconnect(s);
        }

        public override IDbConnection GetConnection(string connectionString)
        {
            return SecureDelegator.GetConnection(connectionString);
        }

        public override IDbConnection GetConnection(DBSession s)
        {
            return SecureDelegator.GetConnection(s);
        }

        public override IDataAdapter GetDataAdapter(IDbConnection connection, string sql)
        {
            return SecureDelegator.GetDataAdapter(connection, sql);
        }

        public override DBSession GetSession(String key)
        {
            return SecureDelegator.GetSession(key);
        }

        public override void Flush(DBSession s)
        {
            SecureDelegator.Flush(s);
        }

        public override bool IsDirty(DBSession s)
        {
            return SecureDelegator.IsDirty(s);
        }

        public override bool DoesSessionContain(DBSession s, object o)
        {
            return SecureDelegator.DoesSessionContain(s, o);
        }

        public override ObjectState GetSessionState(DBSession s)
        {
            return SecureDelegator.GetSessionState(s);
        }

        /// <summary>
        /// The DBTransaction returned here is what CommitTransaction, RollbackTransaction and the
        /// status checks later take, all served by the same delegator.
        /// </summary>
        public override DBTransaction BeginTransaction(DBSession s)
        {
            return SecureDelegator.BeginTransaction(s);
        }

        public override DBTransaction BeginTransaction(DBSession s
            , IsolationLevel isolationLevel)
        {
            return SecureDelegator.BeginTransaction(s, isolationLevel);
        }

        public override void CommitTransaction(DBTransaction t)
        {
            SecureDelegator.CommitTransaction(t);
        }

        public override void RollbackTransaction(DBTransaction t)
        {
            SecureDelegator.RollbackTransaction(t);
        }

        public override bool IsSessionOpen(DBSession s)
        {
            return SecureDelegator.IsSessionOpen(s);
        }

        public override bool IsValidTransaction(DBTransaction t)
        {
            return SecureDelegator.IsValidTransaction(t);
        }

        public override bool WasTransactionCommitted(DBTransaction t)
        {
            return SecureDelegator.WasTransactionCommitted(t);
        }

        public override bool WasTransactionRolledBack(DBTransaction t)
        {
            return SecureDelegator.WasTransactionRolledBack(t);
        }

        #endregion Session Methods

        #region Proxy Methods

        public override bool IsProxyInitialized(object o)
        {
            return SecureDelegator.IsProxyInitialized(o);
        }

        #endregion Proxy Methods

        #region Cache Methods

        /// <summary>
        /// Cache eviction needs no session or credentials and is forwarded directly.
        /// </summary>
        public override void EvictFromProviderCache(Type type)
        {
            SecureDelegator.EvictFromProviderCache(type);
        }

        public override void EvictFromProviderCache(Type type, object id)
        {
            SecureDelegator.EvictFromProviderCache(type, id);
        }

        #endregion Cache Methods

        #region Configuration

        /// <summary>
        /// Configuration members likewise take no session or credentials and just forward.
        /// </summary>
        public override void AddAssembly(string assemblyName)
        {
            SecureDelegator.AddAssembly(assemblyName);
        }

        public override void SetConfigProperty(string propertyName, string propertyValue)
        {
            SecureDelegator.SetConfigProperty(propertyName, propertyValue);
        }

        public override string GetConfigProperty(string propertyName)
        {
            return SecureDelegator.GetConfigProperty(propertyName);
        }

        public override MappedClass GetMappedClass(string className)
        {
            return SecureDelegator.GetMappedClass(className);
        }

        public override IList GetDBSessionPoolStatuses()
        {
            return SecureDelegator.GetDBSessionPoolStatuses();
        }

        #endregion Configuration

        #region Date

        /// <summary>
        /// Date conversions and server time are computed entirely by the delegator.
        /// </summary>
        public override DateTime ToStoredDateTime(DateTime localDateTime)
        {
            return SecureDelegator.ToStoredDateTime(localDateTime);
        }

        public override DateTime ToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer)
        {
            return SecureDelegator.ToStoredDateTime(localDateTime, synchronizeWithServer);
        }

        public override DateTime ToLocalDateTime(DateTime storedDateTime)
        {
            return SecureDelegator.ToLocalDateTime(storedDateTime);
        }

        public override DateTime ToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer)
        {
            return SecureDelegator.ToLocalDateTime(storedDateTime, synchronizeWithServer);
        }

        public override DateTime GetCurrentServerTime(bool localized)
        {
            return SecureDelegator.GetCurrentServerTime(localized);
        }

        #endregion Date

        #region Logging

        /// <summary>
        /// Pairs with EndAutoLogActivity on the same session; both only forward.
        /// </summary>
        public override void BeginAutoLogActivity(DBSession session)
        {
            SecureDelegator.BeginAutoLogActivity(session);
        }

        public override void EndAutoLogActivity(DBSession session)
        {
            SecureDelegator.EndAutoLogActivity(session);
        }
        #endregion Logging

        #region ODBC Support

        /// <summary>
        /// Returns the delegator's success flag unchanged.
        /// </summary>
        public override bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes)
        {
            return SecureDelegator.ConfigureDSN(driverName, dsnAction, attributes);
        }

        public override bool CreateBrariVanDSN()
        {
            return SecureDelegator.CreateBrariVanDSN();
        }

        #endregion ODBC Support

        #region Service Override
        
        #region Initialization
        /// <summary>
        /// Casts initData to SecurityCredentials: null leaves the field null, and an object of
        /// another type throws InvalidCastException. It does not create or touch the delegator.
        /// </summary>
        public override void OnInit(Object initData)
        {
            _credentials = (SecurityCredentials)initData;
        }

        /// <summary>
        /// The null check turns a reinit before a delegator is set, or after Dispose, into a no-op.
        /// </summary>
        public override void OnReinit(Object initData)
        {
            if (SecureDelegator != null)
            {
                SecureDelegator.OnReinit(initData);
            }
        }

        /// <summary>
        /// Routes the service disposal event into Dispose, so both paths share the same cleanup.
        /// </summary>
        public override void OnDispose()
        {
            Dispose();
        }
        #endregion Initialization

        #region Registration
        /// <summary>
        /// Skips registration when no delegator is set.
        /// </summary>
        public override void OnRegister()
        {
            if (SecureDelegator != null)
            {
                SecureDelegator.OnRegister();
            }
        }
        /// <summary>
        /// Has no null check, so a null delegator raises a NullReferenceException inside the try,
        /// which the catch below logs as a warning instead of throwing.
        /// </summary>
        public override void OnRelease()
        {
            try
            {
                SecureDelegator.OnRelease();

                // A success re-arms logging, so the first failure after it is reported again.
                _logOnReleaseError = true;
            }
            catch (Exception e)
            {
                if (_logOnReleaseError)
                {
                    // The observer may have gone away to release this method 
                    // could be called again.
                    Log.Warn(ServiceLoggingCategory
                        , "Problems releasing Secure Delegator. Details: " + e.Message);

                    _logOnReleaseError = false;
                }
            }
        }

        #endregion Registration

        #region Disposal
        
        /// <summary>
        /// Exceptions from the delegator are logged at most once per run of failures and never
        /// rethrown, so Dispose does not throw because of them.
        /// </summary>
        public override void Dispose()
        {
            // Release any not disposed DB resources
            try
            {
                if (SecureDelegator != null)
                {
                    // Passes the disposal on to the delegator before the fields are cleared.
                    SecureDelegator.OnDispose();

                    _logOnDisposeError = true;
                }
            }
            catch (Exception e)
            {
                // Logs only the first failure of a run; later ones stay silent until a successful
                // dispose resets the flag.
                if (_logOnDisposeError)
                {
                    Log.Warn(ServiceLoggingCategory, 
                        "Problems disposing Secure Delegator. Details: " + e.Message);

                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // The finally block clears the fields even when OnDispose threw; a second Dispose
                // then finds a null delegator and only clears them again.
                SecureDelegator = null;
                _credentials = null;
                _observer = null;
            }
        }
        #endregion Disposal

        #region Informational
        
        /// <summary>
        /// No null check, so after Dispose this throws a NullReferenceException.
        /// </summary>
        public override InstanceInformation GetInstanceInformation()
        {
            return SecureDelegator.GetInstanceInformation();
        }
        #endregion Informational

        #region Observer Support

        /// <summary>
        /// Plain storage; the interceptor does not hand the observer to the delegator.
        /// </summary>
        public override AbstractDataAccessObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }

        #endregion Observer Support

        #region Client Data Source Binding
        /// <summary>
        /// Also unguarded, so it fails once Dispose has cleared the delegator.
        /// </summary>
        public override void CleanupDatabaseConnections()
        {
            SecureDelegator.CleanupDatabaseConnections();
        }
        #endregion Client Data Source Binding
       
        #endregion Service Override

        #endregion Methods
    }
}
