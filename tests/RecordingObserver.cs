/*
 * Keeps a trace of some data-access observer hooks in one static list shared by every instance,
 * and makes every other hook a no-op. Each recording hook passes its own name and its arguments to
 * Record, which builds one object array per call and appends it under a lock, so the list keeps
 * the order in which those hooks ran. Four Pre/Post pairs record: object creation on a DBSession,
 * three-argument retrieval on a DBSession, opening a session with a ConnectionType, and
 * connecting. Entries pile up across instances and tests, because nothing in this class removes
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The observer that the test configuration names: it records the hooks that ObserverTests
    /// checks, with the hook's arguments.
    /// </summary>
    public class RecordingObserver : AbstractDataAccessObserver
    {
        /// <summary>
        /// Each element is one hook call: index 0 holds the hook name as a string, and the
        /// following slots hold the call's arguments in parameter order, for example
        /// {"PreRetrieveObject", session, typeof(Widget), 7}. The field is static, so there is one
        /// list for the whole process. It is also readonly, which fixes the reference but not the
        /// contents, so Clear and Add still work on it.
        /// </summary>
        public static readonly List<object[]> Heard = new List<object[]>();

        /// <summary>
        /// Builds the entry as a List&lt;object&gt; so the name goes first and the variable-length
        /// arguments follow, then freezes it with ToArray, giving exactly 1 + arguments.Length
        /// slots. No caller passes an object[], so C# always uses the expanded params form. A null
        /// session therefore arrives as a one-element array holding null, giving {"PreConnect",
        /// null} rather than a null array.
        /// </summary>
        private static void Record(string hook, params object[] arguments)
        {
            // The lock serializes Adds from hooks running on different threads, since List<T> does
            // not support concurrent writes. It covers only this method, so code reading Heard
            // while hooks may still run gets the same protection only by locking Heard too.
            lock (Heard)
            {
                List<object> entry = new List<object> { hook };
                entry.AddRange(arguments);
                // Arguments are stored as references. Value-type arguments such as oneTimeUse are
                // boxed at call time, so the entry keeps the bool as it was, while a stored
                // session or entity object shows any later changes made to it.
                Heard.Add(entry.ToArray());
            }
        }

        /// <summary>
        /// The credential-based create hooks are empty, so a create reported through
        /// SecurityCredentials adds nothing; only the DBSession overload of each create hook leaves
        /// an entry.
        /// </summary>
        public override void PreCreateObject(SecurityCredentials credentials, object o) { }
        public override void PostCreateObject(SecurityCredentials credentials, object o) { }
        /// <summary>
        /// Records {"PreCreateObject", s, o}; PostCreateObject adds the matching Post entry. The
        /// order of the two entries in Heard is the order in which the caller invoked the hooks.
        /// </summary>
        public override void PreCreateObject(DBSession s, object o) { Record("PreCreateObject", s, o); }
        public override void PostCreateObject(DBSession s, object o) { Record("PostCreateObject", s, o); }
        /// <summary>
        /// Create-and-load, persist and the credential-based retrieve hooks record nothing; a test
        /// that expects an entry from one of these needs a Record call in the matching override.
        /// </summary>
        public override void PreCreateAndLoadObject(SecurityCredentials credentials, object o) { }
        public override void PostCreateAndLoadObject(SecurityCredentials credentials, object o) { }
        public override void PreCreateAndLoadObject(DBSession s, object o) { }
        public override void PostCreateAndLoadObject(DBSession s, object o) { }
        public override void PrePersistObject(SecurityCredentials credentials, object o) { }
        public override void PostPersistObject(SecurityCredentials credentials, object o) { }
        public override void PrePersistObject(DBSession s, object o) { }
        public override void PostPersistObject(DBSession s, object o) { }
        public override void PreRetrieveObject(SecurityCredentials credentials, Type type, object id) { }
        public override void PostRetrieveObject(SecurityCredentials credentials, Type type, object id) { }
        /// <summary>
        /// Records {"PreRetrieveObject", s, type, id}, with the Type and id as passed. Because id
        /// is typed object, an int key is boxed, so comparing it needs Equals rather than reference
        /// equality.
        /// </summary>
        public override void PreRetrieveObject(DBSession s, Type type, object id) { Record("PreRetrieveObject", s, type, id); }
        public override void PostRetrieveObject(DBSession s, Type type, object id) { Record("PostRetrieveObject", s, type, id); }
        /// <summary>
        /// The overloads that take a lockIdentifier are empty, so a locking retrieve leaves no
        /// entry even though the three-argument one does; the entries say nothing about locks.
        /// </summary>
        public override void PreRetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier) { }
        public override void PostRetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier) { }
        public override void PreRetrieveObject(DBSession s, Type type, object id, string lockIdentifier) { }
        public override void PostRetrieveObject(DBSession s, Type type, object id, string lockIdentifier) { }
        /// <summary>
        /// Refresh, unlock and every RetrieveObjects overload that follows, including the paged and
        /// id-list ones, are no-ops; pageSize, pageNum and batchSize are received but never stored.
        /// </summary>
        public override void PreRefreshObject(DBSession s, object o) { }
        public override void PostRefreshObject(DBSession s, object o) { }
        public override void PreUnlockObject(SecurityCredentials credentials, Type type, object id) { }
        public override void PostUnlockObject(SecurityCredentials credentials, Type type, object id) { }
        public override void PreUnlockObject(DBSession s, Type type, object id) { }
        public override void PostUnlockObject(DBSession s, Type type, object id) { }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type) { }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type) { }
        public override void PreRetrieveObjects(DBSession s, Type type) { }
        public override void PostRetrieveObjects(DBSession s, Type type) { }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders) { }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders) { }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders) { }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders) { }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize) { }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize) { }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize) { }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize) { }
        public override void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize, int pageNum) { }
        public override void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize, int pageNum) { }
        public override void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize, int pageNum) { }
        public override void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize, int pageNum) { }
        public override void PreRetrieveObjects(DBSession s, Type type, List<int> ids) { }
        public override void PostRetrieveObjects(DBSession s, Type type, List<int> ids) { }
        public override void PreRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize) { }
        public override void PostRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize) { }
        /// <summary>
        /// Update, delete, bulk delete by HQL, merge, attach, detach and clear are all silent
        /// overrides. The IEnumerable overloads of attach and detach never enumerate their
        /// argument, so a lazy sequence passed to them is not evaluated here.
        /// </summary>
        public override void PreUpdateObject(SecurityCredentials credentials, object o) { }
        public override void PostUpdateObject(SecurityCredentials credentials, object o) { }
        public override void PreUpdateObject(DBSession s, object o) { }
        public override void PostUpdateObject(DBSession s, object o) { }
        public override void PreDeleteObject(SecurityCredentials credentials, object o) { }
        public override void PostDeleteObject(SecurityCredentials credentials, object o) { }
        public override void PreDeleteObject(DBSession s, object o) { }
        public override void PostDeleteObject(DBSession s, object o) { }
        public override void PreDeleteObjects(SecurityCredentials credentials, string hql) { }
        public override void PostDeleteObjects(SecurityCredentials credentials, string hql) { }
        public override void PreDeleteObjects(DBSession s, string hql) { }
        public override void PostDeleteObjects(DBSession s, string hql) { }
        public override void PreMerge(DBSession s, object o) { }
        public override void PostMerge(DBSession s, object o) { }
        public override void PreAttach(DBSession s, object o) { }
        public override void PostAttach(DBSession s, object o) { }
        public override void PreAttach(DBSession s, IEnumerable objects) { }
        public override void PostAttach(DBSession s, IEnumerable objects) { }
        public override void PreDetach(DBSession s, object o) { }
        public override void PostDetach(DBSession s, object o) { }
        public override void PreDetach(DBSession s, IEnumerable objects) { }
        public override void PostDetach(DBSession s, IEnumerable objects) { }
        public override void PreClear(DBSession s) { }
        public override void PostClear(DBSession s) { }
        /// <summary>
        /// The batch-update and stored-procedure hooks are empty, and the parameter lists passed to
        /// them are not read.
        /// </summary>
        public override void PreBatchUpdate(SecurityCredentials credentials, string sql, Type type) { }
        public override void PostBatchUpdate(SecurityCredentials credentials, string sql, Type type) { }
        public override void PreBatchUpdate(DBSession s, string sql, Type type) { }
        public override void PostBatchUpdate(DBSession s, string sql, Type type) { }
        public override void PreExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters) { }
        public override void PostExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters) { }
        /// <summary>
        /// This override's default for setSecurityContext applies only when a call is bound through
        /// RecordingObserver's static type; a call through the base type uses the base
        /// declaration's default. The body is empty, so neither value changes anything.
        /// </summary>
        public override void PreExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true) { }
        public override void PostExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true) { }
        /// <summary>
        /// The query hooks, both plain and named, record nothing, so query strings and parameter
        /// lists never reach Heard.
        /// </summary>
        public override void PreExecuteQuery(SecurityCredentials credentials, string queryString, IList parms) { }
        public override void PostExecuteQuery(SecurityCredentials credentials, string queryString, IList parms) { }
        public override void PreExecuteQuery(DBSession s, string queryString, IList parms) { }
        public override void PostExecuteQuery(DBSession s, string queryString, IList parms) { }
        public override void PreExecuteSQLQuery(DBSession s, string sql) { }
        public override void PostExecuteSQLQuery(DBSession s, string sql) { }
        /// <summary>
        /// These generic overrides take their type parameter and any constraints from the base
        /// declarations, as C# requires of overrides. TResult and T are not recorded, so nothing
        /// distinguishes the element type of such a query.
        /// </summary>
        public override void PreExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql) { }
        public override void PostExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql) { }
        public override void PreExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql) { }
        public override void PostExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql) { }
        public override void PreExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql) { }
        public override void PostExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql) { }
        public override void PreExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql) { }
        public override void PostExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql) { }
        public override void PreExecuteSQLQueryAsCollection(DBSession s, string sql) { }
        public override void PostExecuteSQLQueryAsCollection(DBSession s, string sql) { }
        public override void PreExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql) { }
        public override void PostExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql) { }
        public override void PreExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql) { }
        public override void PostExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql) { }
        /// <summary>
        /// The DataSet hooks follow the same default-value rule for convertUtcToLocal as
        /// setSecurityContext does, and the tables array is neither read nor copied.
        /// </summary>
        public override void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false) { }
        public override void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false) { }
        public override void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false) { }
        public override void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false) { }
        public override void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false) { }
        public override void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false) { }
        public override void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false) { }
        public override void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false) { }
        public override void PreExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms) { }
        public override void PostExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms) { }
        public override void PreExecuteNamedQuery(DBSession s, string queryName, IList parms) { }
        public override void PostExecuteNamedQuery(DBSession s, string queryName, IList parms) { }
        /// <summary>
        /// Id generation and the credential-only session-open hooks are silent. Of the open-session
        /// overloads, only the one taking oneTimeUse and a ConnectionType records.
        /// </summary>
        public override void PreGetNextGeneratedId(DBSession session, string tableIdentifier) { }
        public override void PostGetNextGeneratedId(DBSession session, string tableIdentifier) { }
        public override void PreOpenSession(SecurityCredentials credentials) { }
        public override void PostOpenSession(SecurityCredentials credentials) { }
        public override void PreOpenSystemSession(SecurityCredentials credentials) { }
        public override void PostOpenSystemSession(SecurityCredentials credentials) { }
        public override void PreOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType) { }
        public override void PostOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType) { }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse) { }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse) { }
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString) { }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString) { }
        /// <summary>
        /// Records {"PreOpenSession", credentials, oneTimeUse, connectionType}, so this entry has
        /// no DBSession in it; oneTimeUse appears as a boxed bool and connectionType as a boxed
        /// enum value.
        /// </summary>
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType) { Record("PreOpenSession", credentials, oneTimeUse, connectionType); }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType) { Record("PostOpenSession", credentials, oneTimeUse, connectionType); }
        /// <summary>
        /// The overload with a parent DBSession is empty, so an open through it adds no entry even
        /// though it also carries a ConnectionType; PreOpenSession entries come only from the
        /// three-argument calls.
        /// </summary>
        public override void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent) { }
        public override void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent) { }
        /// <summary>
        /// The close hooks are empty, so Heard gives no signal of when a session ends.
        /// </summary>
        public override void PreCloseSession(DBSession s) { }
        public override void PostCloseSession(DBSession s) { }
        public override void PreCloseSession(DBSession s, bool performFlush) { }
        public override void PostCloseSession(DBSession s, bool performFlush) { }
        /// <summary>
        /// Records {"PreConnect", s}, and PostConnect adds {"PostConnect", s} with the same
        /// session, so a connect pair can be matched by reference to the session object.
        /// </summary>
        public override void PreConnect(DBSession s) { Record("PreConnect", s); }
        public override void PostConnect(DBSession s) { Record("PostConnect", s); }
        /// <summary>
        /// Disconnect, connection and data-adapter lookups, session lookup by key, flush, dirty
        /// checks, containment and session-state queries are all no-ops.
        /// </summary>
        public override void PreDisconnect(DBSession s) { }
        public override void PostDisconnect(DBSession s) { }
        public override void PreGetConnection(string connectionString) { }
        public override void PostGetConnection(string connectionString) { }
        public override void PreGetConnection(DBSession s) { }
        public override void PostGetConnection(DBSession s) { }
        public override void PreGetDataAdapter(IDbConnection connection, string sql) { }
        public override void PostGetDataAdapter(IDbConnection connection, string sql) { }
        public override void PreGetSession(string key) { }
        public override void PostGetSession(string key) { }
        public override void PreFlush(DBSession s) { }
        public override void PostFlush(DBSession s) { }
        public override void PreIsDirty(DBSession s) { }
        public override void PostIsDirty(DBSession s) { }
        public override void PreDoesSessionContain(DBSession s, object o) { }
        public override void PostDoesSessionContain(DBSession s, object o) { }
        public override void PreGetSessionState(DBSession s) { }
        public override void PostGetSessionState(DBSession s) { }
        /// <summary>
        /// The transaction hooks take either a DBSession or a DBTransaction, and none of them
        /// records, so begin, commit, rollback and the transaction-state checks leave no trace in
        /// Heard.
        /// </summary>
        public override void PreBeginTransaction(DBSession s) { }
        public override void PostBeginTransaction(DBSession s) { }
        public override void PreBeginTransaction(DBSession s, IsolationLevel isolationLevel) { }
        public override void PostBeginTransaction(DBSession s, IsolationLevel isolationLevel) { }
        public override void PreCommitTransaction(DBTransaction t) { }
        public override void PostCommitTransaction(DBTransaction t) { }
        public override void PreRollbackTransaction(DBTransaction t) { }
        public override void PostRollbackTransaction(DBTransaction t) { }
        public override void PreIsSessionOpen(DBSession s) { }
        public override void PostIsSessionOpen(DBSession s) { }
        public override void PreIsValidTransaction(DBTransaction t) { }
        public override void PostIsValidTransaction(DBTransaction t) { }
        public override void PreWasTransactionCommitted(DBTransaction t) { }
        public override void PostWasTransactionCommitted(DBTransaction t) { }
        public override void PreWasTransactionRolledBack(DBTransaction t) { }
        public override void PostWasTransactionRolledBack(DBTransaction t) { }
        /// <summary>
        /// The proxy, cache-eviction, assembly, configuration, mapped-class and pool-status hooks
        /// take no session and record nothing.
        /// </summary>
        public override void PreIsProxyInitialized(object o) { }
        public override void PostIsProxyInitialized(object o) { }
        public override void PreEvictFromProviderCache(Type type) { }
        public override void PostEvictFromProviderCache(Type type) { }
        public override void PreEvictFromProviderCache(Type type, object id) { }
        public override void PostEvictFromProviderCache(Type type, object id) { }
        public override void PreAddAssembly(string assemblyName) { }
        public override void PostAddAssembly(string assemblyName) { }
        public override void PreSetConfigProperty(string propertyName, string propertyValue) { }
        public override void PostSetConfigProperty(string propertyName, string propertyValue) { }
        public override void PreGetConfigProperty(string propertyName) { }
        public override void PostGetConfigProperty(string propertyName) { }
        public override void PreGetMappedClass(string className) { }
        public override void PostGetMappedClass(string className) { }
        public override void PreGetDBSessionPoolStatuses() { }
        public override void PostGetDBSessionPoolStatuses() { }
        /// <summary>
        /// The date-conversion and server-time hooks receive DateTime values by value, and nothing
        /// is kept, so the recorded trace contains no times.
        /// </summary>
        public override void PreToStoredDateTime(DateTime localDateTime) { }
        public override void PostToStoredDateTime(DateTime localDateTime) { }
        public override void PreToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer) { }
        public override void PostToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer) { }
        public override void PreToLocalDateTime(DateTime storedDateTime) { }
        public override void PostToLocalDateTime(DateTime storedDateTime) { }
        public override void PreToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer) { }
        public override void PostToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer) { }
        public override void PreGetCurrentServerTime(bool localized) { }
        public override void PostGetCurrentServerTime(bool localized) { }
        /// <summary>
        /// The auto-log, DSN configuration and connection-cleanup hooks are empty as well; every
        /// hook after PostConnect is silent.
        /// </summary>
        public override void PreBeginAutoLogActivity(DBSession session) { }
        public override void PostBeginAutoLogActivity(DBSession session) { }
        public override void PreEndAutoLogActivity(DBSession session) { }
        public override void PostEndAutoLogActivity(DBSession session) { }
        public override void PreConfigureDSN(string driverName, DsnAction dsnAction, string attributes) { }
        public override void PostConfigureDSN(string driverName, DsnAction dsnAction, string attributes) { }
        public override void PreCreateBrariVanDSN() { }
        public override void PostCreateBrariVanDSN() { }
        public override void PreCleanupDatabaseConnections() { }
        public override void PostCleanupDatabaseConnections() { }
    }
}
