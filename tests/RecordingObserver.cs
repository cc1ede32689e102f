using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The observer that the test configuration names: it records every hook it hears, with the
    /// hook's arguments.
    /// </summary>
    public class RecordingObserver : AbstractDataAccessObserver
    {
        public static readonly List<object[]> Heard = new List<object[]>();

        private static void Record(string hook, params object[] arguments)
        {
            lock (Heard)
            {
                List<object> entry = new List<object> { hook };
                entry.AddRange(arguments);
                Heard.Add(entry.ToArray());
            }
        }

        public override void PreCreateObject(SecurityCredentials credentials, object o) { Record("PreCreateObject", credentials, o); }
        public override void PostCreateObject(SecurityCredentials credentials, object o) { Record("PostCreateObject", credentials, o); }
        public override void PreCreateObject(DBSession s, object o) { Record("PreCreateObject", s, o); }
        public override void PostCreateObject(DBSession s, object o) { Record("PostCreateObject", s, o); }
        public override void PreCreateAndLoadObject(SecurityCredentials credentials, object o) { Record("PreCreateAndLoadObject", credentials, o); }
        public override void PostCreateAndLoadObject(SecurityCredentials credentials, object o) { Record("PostCreateAndLoadObject", credentials, o); }
        public override void PreCreateAndLoadObject(DBSession s, object o) { Record("PreCreateAndLoadObject", s, o); }
        public override void PostCreateAndLoadObject(DBSession s, object o) { Record("PostCreateAndLoadObject", s, o); }
        public override void PrePersistObject(SecurityCredentials credentials, object o) { Record("PrePersistObject", credentials, o); }
        public override void PostPersistObject(SecurityCredentials credentials, object o) { Record("PostPersistObject", credentials, o); }
        public override void PrePersistObject(DBSession s, object o) { Record("PrePersistObject", s, o); }
        public override void PostPersistObject(DBSession s, object o) { Record("PostPersistObject", s, o); }
        public override void PreRetrieveObject(SecurityCredentials credentials, Type type, object id) { Record("PreRetrieveObject", credentials, type, id); }
        public override void PostRetrieveObject(SecurityCredentials credentials, Type type, object id) { Record("PostRetrieveObject", credentials, type, id); }
        public override void PreRetrieveObject(DBSession s, Type type, object id) { Record("PreRetrieveObject", s, type, id); }
        public override void PostRetrieveObject(DBSession s, Type type, object id) { Record("PostRetrieveObject", s, type, id); }
        public override void PreRetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier) { Record("PreRetrieveObject", credentials, type, id, lockIdentifier); }
        public override void PostRetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier) { Record("PostRetrieveObject", credentials, type, id, lockIdentifier); }
        public override void PreRetrieveObject(DBSession s, Type type, object id, string lockIdentifier) { Record("PreRetrieveObject", s, type, id, lockIdentifier); }
        public override void PostRetrieveObject(DBSession s, Type type, object id, string lockIdentifier) { Record("PostRetrieveObject", s, type, id, lockIdentifier); }
        public override void PreRefreshObject(DBSession s, object o) { Record("PreRefreshObject", s, o); }
        public override void PostRefreshObject(DBSession s, object o) { Record("PostRefreshObject", s, o); }
        public override void PreUnlockObject(SecurityCredentials credentials, Type type, object id) { Record("PreUnlockObject", credentials, type, id); }
        public override void PostUnlockObject(SecurityCredentials credentials, Type type, object id) { Record("PostUnlockObject", credentials, type, id); }
        public override void PreUnlockObject(DBSession s, Type type, object id) { Record("PreUnlockObject", s, type, id); }
        public override void PostUnlockObject(DBSession s, Type type, object id) { Record("PostUnlockObject", s, type, id); }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type) { Record("PreRetrieveObjects", credentials, type); }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type) { Record("PostRetrieveObjects", credentials, type); }
        public override void PreRetrieveObjects(DBSession s, Type type) { Record("PreRetrieveObjects", s, type); }
        public override void PostRetrieveObjects(DBSession s, Type type) { Record("PostRetrieveObjects", s, type); }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders) { Record("PreRetrieveObjects", credentials, type, parameters, orders); }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders) { Record("PostRetrieveObjects", credentials, type, parameters, orders); }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders) { Record("PreRetrieveObjects", s, type, parameters, orders); }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders) { Record("PostRetrieveObjects", s, type, parameters, orders); }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize) { Record("PreRetrieveObjects", credentials, type, parameters, orders, pageSize); }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize) { Record("PostRetrieveObjects", credentials, type, parameters, orders, pageSize); }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize) { Record("PreRetrieveObjects", s, type, parameters, orders, pageSize); }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize) { Record("PostRetrieveObjects", s, type, parameters, orders, pageSize); }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize, int pageNum) { Record("PreRetrieveObjects", credentials, type, parameters, orders, pageSize, pageNum); }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize, int pageNum) { Record("PostRetrieveObjects", credentials, type, parameters, orders, pageSize, pageNum); }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize, int pageNum) { Record("PreRetrieveObjects", s, type, parameters, orders, pageSize, pageNum); }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize, int pageNum) { Record("PostRetrieveObjects", s, type, parameters, orders, pageSize, pageNum); }
        public override void PreRetrieveObjects(DBSession s, Type type, List<int> ids) { Record("PreRetrieveObjects", s, type, ids); }
        public override void PostRetrieveObjects(DBSession s, Type type, List<int> ids) { Record("PostRetrieveObjects", s, type, ids); }
        public override void PreRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize) { Record("PreRetrieveObjects", s, type, ids, batchSize); }
        public override void PostRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize) { Record("PostRetrieveObjects", s, type, ids, batchSize); }
        public override void PreUpdateObject(SecurityCredentials credentials, object o) { Record("PreUpdateObject", credentials, o); }
        public override void PostUpdateObject(SecurityCredentials credentials, object o) { Record("PostUpdateObject", credentials, o); }
        public override void PreUpdateObject(DBSession s, object o) { Record("PreUpdateObject", s, o); }
        public override void PostUpdateObject(DBSession s, object o) { Record("PostUpdateObject", s, o); }
        public override void PreDeleteObject(SecurityCredentials credentials, object o) { Record("PreDeleteObject", credentials, o); }
        public override void PostDeleteObject(SecurityCredentials credentials, object o) { Record("PostDeleteObject", credentials, o); }
        public override void PreDeleteObject(DBSession s, object o) { Record("PreDeleteObject", s, o); }
        public override void PostDeleteObject(DBSession s, object o) { Record("PostDeleteObject", s, o); }
        public override void PreDeleteObjects(SecurityCredentials credentials, string hql) { Record("PreDeleteObjects", credentials, hql); }
        public override void PostDeleteObjects(SecurityCredentials credentials, string hql) { Record("PostDeleteObjects", credentials, hql); }
        public override void PreDeleteObjects(DBSession s, string hql) { Record("PreDeleteObjects", s, hql); }
        public override void PostDeleteObjects(DBSession s, string hql) { Record("PostDeleteObjects", s, hql); }
        public override void PreMerge(DBSession s, object o) { Record("PreMerge", s, o); }
        public override void PostMerge(DBSession s, object o) { Record("PostMerge", s, o); }
        public override void PreAttach(DBSession s, object o) { Record("PreAttach", s, o); }
        public override void PostAttach(DBSession s, object o) { Record("PostAttach", s, o); }
        public override void PreAttach(DBSession s, IEnumerable objects) { Record("PreAttach", s, objects); }
        public override void PostAttach(DBSession s, IEnumerable objects) { Record("PostAttach", s, objects); }
        public override void PreDetach(DBSession s, object o) { Record("PreDetach", s, o); }
        public override void PostDetach(DBSession s, object o) { Record("PostDetach", s, o); }
        public override void PreDetach(DBSession s, IEnumerable objects) { Record("PreDetach", s, objects); }
        public override void PostDetach(DBSession s, IEnumerable objects) { Record("PostDetach", s, objects); }
        public override void PreClear(DBSession s) { Record("PreClear", s); }
        public override void PostClear(DBSession s) { Record("PostClear", s); }
        public override void PreBatchUpdate(SecurityCredentials credentials, string sql, Type type) { Record("PreBatchUpdate", credentials, sql, type); }
        public override void PostBatchUpdate(SecurityCredentials credentials, string sql, Type type) { Record("PostBatchUpdate", credentials, sql, type); }
        public override void PreBatchUpdate(DBSession s, string sql, Type type) { Record("PreBatchUpdate", s, sql, type); }
        public override void PostBatchUpdate(DBSession s, string sql, Type type) { Record("PostBatchUpdate", s, sql, type); }
        public override void PreExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters) { Record("PreExecuteProcedure", credentials, name, returnParameterName, parameters); }
        public override void PostExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters) { Record("PostExecuteProcedure", credentials, name, returnParameterName, parameters); }
        public override void PreExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true) { Record("PreExecuteProcedure", s, name, returnParameterName, parameters, setSecurityContext); }
        public override void PostExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true) { Record("PostExecuteProcedure", s, name, returnParameterName, parameters, setSecurityContext); }
        public override void PreExecuteQuery(SecurityCredentials credentials, string queryString, IList parms) { Record("PreExecuteQuery", credentials, queryString, parms); }
        public override void PostExecuteQuery(SecurityCredentials credentials, string queryString, IList parms) { Record("PostExecuteQuery", credentials, queryString, parms); }
        public override void PreExecuteQuery(DBSession s, string queryString, IList parms) { Record("PreExecuteQuery", s, queryString, parms); }
        public override void PostExecuteQuery(DBSession s, string queryString, IList parms) { Record("PostExecuteQuery", s, queryString, parms); }
        public override void PreExecuteSQLQuery(DBSession s, string sql) { Record("PreExecuteSQLQuery", s, sql); }
        public override void PostExecuteSQLQuery(DBSession s, string sql) { Record("PostExecuteSQLQuery", s, sql); }
        public override void PreExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql) { Record("PreExecuteSQLQueryAsUniqueResult", s, sql); }
        public override void PostExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql) { Record("PostExecuteSQLQueryAsUniqueResult", s, sql); }
        public override void PreExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql) { Record("PreExecuteSQLQueryAsUniqueResult", credentials, sql); }
        public override void PostExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql) { Record("PostExecuteSQLQueryAsUniqueResult", credentials, sql); }
        public override void PreExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql) { Record("PreExecuteSQLQueryAsCollectionWithAliases", s, sql); }
        public override void PostExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql) { Record("PostExecuteSQLQueryAsCollectionWithAliases", s, sql); }
        public override void PreExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql) { Record("PreExecuteSQLQueryAsEntityCollection", s, sql); }
        public override void PostExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql) { Record("PostExecuteSQLQueryAsEntityCollection", s, sql); }
        public override void PreExecuteSQLQueryAsCollection(DBSession s, string sql) { Record("PreExecuteSQLQueryAsCollection", s, sql); }
        public override void PostExecuteSQLQueryAsCollection(DBSession s, string sql) { Record("PostExecuteSQLQueryAsCollection", s, sql); }
        public override void PreExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql) { Record("PreExecuteSQLQueryAsCollection", credentials, sql); }
        public override void PostExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql) { Record("PostExecuteSQLQueryAsCollection", credentials, sql); }
        public override void PreExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql) { Record("PreExecuteSQLQueryAsCollection", s, sql); }
        public override void PostExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql) { Record("PostExecuteSQLQueryAsCollection", s, sql); }
        public override void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false) { Record("PreExecuteSQLQueryAsDataSet", s, sql, tableName, convertUtcToLocal); }
        public override void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false) { Record("PostExecuteSQLQueryAsDataSet", s, sql, tableName, convertUtcToLocal); }
        public override void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false) { Record("PreExecuteSQLQueryAsDataSet", credentials, sql, tableName, convertUtcToLocal); }
        public override void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false) { Record("PostExecuteSQLQueryAsDataSet", credentials, sql, tableName, convertUtcToLocal); }
        public override void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false) { Record("PreExecuteSQLQueryAsDataSet", s, sql, tables, convertUtcToLocal); }
        public override void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false) { Record("PostExecuteSQLQueryAsDataSet", s, sql, tables, convertUtcToLocal); }
        public override void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false) { Record("PreExecuteSQLQueryAsDataSet", credentials, sql, tables, convertUtcToLocal); }
        public override void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false) { Record("PostExecuteSQLQueryAsDataSet", credentials, sql, tables, convertUtcToLocal); }
        public override void PreExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms) { Record("PreExecuteNamedQuery", credentials, queryName, parms); }
        public override void PostExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms) { Record("PostExecuteNamedQuery", credentials, queryName, parms); }
        public override void PreExecuteNamedQuery(DBSession s, string queryName, IList parms) { Record("PreExecuteNamedQuery", s, queryName, parms); }
        public override void PostExecuteNamedQuery(DBSession s, string queryName, IList parms) { Record("PostExecuteNamedQuery", s, queryName, parms); }
        public override void PreGetNextGeneratedId(DBSession session, string tableIdentifier) { Record("PreGetNextGeneratedId", session, tableIdentifier); }
        public override void PostGetNextGeneratedId(DBSession session, string tableIdentifier) { Record("PostGetNextGeneratedId", session, tableIdentifier); }
        public override void PreOpenSession(SecurityCredentials credentials) { Record("PreOpenSession", credentials); }
        public override void PostOpenSession(SecurityCredentials credentials) { Record("PostOpenSession", credentials); }
        public override void PreOpenSystemSession(SecurityCredentials credentials) { Record("PreOpenSystemSession", credentials); }
        public override void PostOpenSystemSession(SecurityCredentials credentials) { Record("PostOpenSystemSession", credentials); }
        public override void PreOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType) { Record("PreOpenSystemSession", credentials, connectionType); }
        public override void PostOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType) { Record("PostOpenSystemSession", credentials, connectionType); }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse) { Record("PreOpenSession", credentials, oneTimeUse); }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse) { Record("PostOpenSession", credentials, oneTimeUse); }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString) { Record("PreOpenSession", credentials, oneTimeUse, connectionString); }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString) { Record("PostOpenSession", credentials, oneTimeUse, connectionString); }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType) { Record("PreOpenSession", credentials, oneTimeUse, connectionType); }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType) { Record("PostOpenSession", credentials, oneTimeUse, connectionType); }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent) { Record("PreOpenSession", credentials, oneTimeUse, connectionType, parent); }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent) { Record("PostOpenSession", credentials, oneTimeUse, connectionType, parent); }
        public override void PreCloseSession(DBSession s) { Record("PreCloseSession", s); }
        public override void PostCloseSession(DBSession s) { Record("PostCloseSession", s); }
        public override void PreCloseSession(DBSession s, bool performFlush) { Record("PreCloseSession", s, performFlush); }
        public override void PostCloseSession(DBSession s, bool performFlush) { Record("PostCloseSession", s, performFlush); }
        public override void PreConnect(DBSession s) { Record("PreConnect", s); }
        public override void PostConnect(DBSession s) { Record("PostConnect", s); }
        public override void PreDisconnect(DBSession s) { Record("PreDisconnect", s); }
        public override void PostDisconnect(DBSession s) { Record("PostDisconnect", s); }
        public override void PreGetConnection(string connectionString) { Record("PreGetConnection", connectionString); }
        public override void PostGetConnection(string connectionString) { Record("PostGetConnection", connectionString); }
        public override void PreGetConnection(DBSession s) { Record("PreGetConnection", s); }
        public override void PostGetConnection(DBSession s) { Record("PostGetConnection", s); }
        public override void PreGetDataAdapter(IDbConnection connection, string sql) { Record("PreGetDataAdapter", connection, sql); }
        public override void PostGetDataAdapter(IDbConnection connection, string sql) { Record("PostGetDataAdapter", connection, sql); }
        public override void PreGetSession(string key) { Record("PreGetSession", key); }
        public override void PostGetSession(string key) { Record("PostGetSession", key); }
        public override void PreFlush(DBSession s) { Record("PreFlush", s); }
        public override void PostFlush(DBSession s) { Record("PostFlush", s); }
        public override void PreIsDirty(DBSession s) { Record("PreIsDirty", s); }
        public override void PostIsDirty(DBSession s) { Record("PostIsDirty", s); }
        public override void PreDoesSessionContain(DBSession s, object o) { Record("PreDoesSessionContain", s, o); }
        public override void PostDoesSessionContain(DBSession s, object o) { Record("PostDoesSessionContain", s, o); }
        public override void PreGetSessionState(DBSession s) { Record("PreGetSessionState", s); }
        public override void PostGetSessionState(DBSession s) { Record("PostGetSessionState", s); }
        public override void PreBeginTransaction(DBSession s) { Record("PreBeginTransaction", s); }
        public override void PostBeginTransaction(DBSession s) { Record("PostBeginTransaction", s); }
        public override void PreBeginTransaction(DBSession s, IsolationLevel isolationLevel) { Record("PreBeginTransaction", s, isolationLevel); }
        public override void PostBeginTransaction(DBSession s, IsolationLevel isolationLevel) { Record("PostBeginTransaction", s, isolationLevel); }
        public override void PreCommitTransaction(DBTransaction t) { Record("PreCommitTransaction", t); }
        public override void PostCommitTransaction(DBTransaction t) { Record("PostCommitTransaction", t); }
        public override void PreRollbackTransaction(DBTransaction t) { Record("PreRollbackTransaction", t); }
        public override void PostRollbackTransaction(DBTransaction t) { Record("PostRollbackTransaction", t); }
        public override void PreIsSessionOpen(DBSession s) { Record("PreIsSessionOpen", s); }
        public override void PostIsSessionOpen(DBSession s) { Record("PostIsSessionOpen", s); }
        public override void PreIsValidTransaction(DBTransaction t) { Record("PreIsValidTransaction", t); }
        public override void PostIsValidTransaction(DBTransaction t) { Record("PostIsValidTransaction", t); }
        public override void PreWasTransactionCommitted(DBTransaction t) { Record("PreWasTransactionCommitted", t); }
        public override void PostWasTransactionCommitted(DBTransaction t) { Record("PostWasTransactionCommitted", t); }
        public override void PreWasTransactionRolledBack(DBTransaction t) { Record("PreWasTransactionRolledBack", t); }
        public override void PostWasTransactionRolledBack(DBTransaction t) { Record("PostWasTransactionRolledBack", t); }
        public override void PreIsProxyInitialized(object o) { Record("PreIsProxyInitialized", o); }
        public override void PostIsProxyInitialized(object o) { Record("PostIsProxyInitialized", o); }
        public override void PreEvictFromProviderCache(Type type) { Record("PreEvictFromProviderCache", type); }
        public override void PostEvictFromProviderCache(Type type) { Record("PostEvictFromProviderCache", type); }
        public override void PreEvictFromProviderCache(Type type, object id) { Record("PreEvictFromProviderCache", type, id); }
        public override void PostEvictFromProviderCache(Type type, object id) { Record("PostEvictFromProviderCache", type, id); }
        public override void PreAddAssembly(string assemblyName) { Record("PreAddAssembly", assemblyName); }
        public override void PostAddAssembly(string assemblyName) { Record("PostAddAssembly", assemblyName); }
        public override void PreSetConfigProperty(string propertyName, string propertyValue) { Record("PreSetConfigProperty", propertyName, propertyValue); }
        public override void PostSetConfigProperty(string propertyName, string propertyValue) { Record("PostSetConfigProperty", propertyName, propertyValue); }
        public override void PreGetConfigProperty(string propertyName) { Record("PreGetConfigProperty", propertyName); }
        public override void PostGetConfigProperty(string propertyName) { Record("PostGetConfigProperty", propertyName); }
        public override void PreGetMappedClass(string className) { Record("PreGetMappedClass", className); }
        public override void PostGetMappedClass(string className) { Record("PostGetMappedClass", className); }
        public override void PreGetDBSessionPoolStatuses() { Record("PreGetDBSessionPoolStatuses"); }
        public override void PostGetDBSessionPoolStatuses() { Record("PostGetDBSessionPoolStatuses"); }
        public override void PreToStoredDateTime(DateTime localDateTime) { Record("PreToStoredDateTime", localDateTime); }
        public override void PostToStoredDateTime(DateTime localDateTime) { Record("PostToStoredDateTime", localDateTime); }
        public override void PreToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer) { Record("PreToStoredDateTime", localDateTime, synchronizeWithServer); }
        public override void PostToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer) { Record("PostToStoredDateTime", localDateTime, synchronizeWithServer); }
        public override void PreToLocalDateTime(DateTime storedDateTime) { Record("PreToLocalDateTime", storedDateTime); }
        public override void PostToLocalDateTime(DateTime storedDateTime) { Record("PostToLocalDateTime", storedDateTime); }
        public override void PreToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer) { Record("PreToLocalDateTime", storedDateTime, synchronizeWithServer); }
        public override void PostToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer) { Record("PostToLocalDateTime", storedDateTime, synchronizeWithServer); }
        public override void PreGetCurrentServerTime(bool localized) { Record("PreGetCurrentServerTime", localized); }
        public override void PostGetCurrentServerTime(bool localized) { Record("PostGetCurrentServerTime", localized); }
        public override void PreBeginAutoLogActivity(DBSession session) { Record("PreBeginAutoLogActivity", session); }
        public override void PostBeginAutoLogActivity(DBSession session) { Record("PostBeginAutoLogActivity", session); }
        public override void PreEndAutoLogActivity(DBSession session) { Record("PreEndAutoLogActivity", session); }
        public override void PostEndAutoLogActivity(DBSession session) { Record("PostEndAutoLogActivity", session); }
        public override void PreConfigureDSN(string driverName, DsnAction dsnAction, string attributes) { Record("PreConfigureDSN", driverName, dsnAction, attributes); }
        public override void PostConfigureDSN(string driverName, DsnAction dsnAction, string attributes) { Record("PostConfigureDSN", driverName, dsnAction, attributes); }
        public override void PreCreateBrariVanDSN() { Record("PreCreateBrariVanDSN"); }
        public override void PostCreateBrariVanDSN() { Record("PostCreateBrariVanDSN"); }
        public override void PreCleanupDatabaseConnections() { Record("PreCleanupDatabaseConnections"); }
        public override void PostCleanupDatabaseConnections() { Record("PostCleanupDatabaseConnections"); }
    }
}
