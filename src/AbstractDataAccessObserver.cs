/*
 * Declares a stateless contract of paired Pre and Post notification hooks, one pair for each data
 * access operation, which any concrete subclass must implement in full. Many operations come in
 * two overloads, one taking SecurityCredentials and one taking an existing DBSession, and every
 * Pre method has a Post twin with an identical parameter list. Each hook returns void and none
 * receives the operation's result or an exception, so an observer sees only the inputs of the
 * call. Whatever state an observer needs lives in its own subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
	/// <summary>
	/// The attribute only marks the type as non-user code for the debugger, which can then step
	/// over it; it changes nothing at run time.
	/// </summary>
	[DebuggerNonUserCode]
	public abstract class AbstractDataAccessObserver
	{
		/// <summary>
		/// Protected because only derived classes may run it. Since every member below is abstract,
		/// a concrete observer compiles only once it overrides all of them, so adding a new hook
		/// here forces a change in each existing subclass.
		/// </summary>
		protected AbstractDataAccessObserver()
		{
		}

		/// <summary>
		/// The object argument is typed object, so an observer that needs entity-specific handling
		/// must test its run-time type itself.
		/// </summary>
		public abstract void PreCreateObject(SecurityCredentials credentials, object o);

		public abstract void PostCreateObject(SecurityCredentials credentials, object o);

		/// <summary>
		/// Same hooks as the credentials pair above but for a call made on an existing DBSession;
		/// an observer that wants both paths covered has to handle both overloads.
		/// </summary>
		public abstract void PreCreateObject(DBSession s, object o);

		public abstract void PostCreateObject(DBSession s, object o);

		public abstract void PreCreateAndLoadObject(SecurityCredentials credentials, object o);

		public abstract void PostCreateAndLoadObject(SecurityCredentials credentials, object o);

		public abstract void PreCreateAndLoadObject(DBSession s, object o);

		public abstract void PostCreateAndLoadObject(DBSession s, object o);

		public abstract void PrePersistObject(SecurityCredentials credentials, object o);

		public abstract void PostPersistObject(SecurityCredentials credentials, object o);

		public abstract void PrePersistObject(DBSession s, object o);

		public abstract void PostPersistObject(DBSession s, object o);

		/// <summary>
		/// Retrieval by key passes the class and an object-typed id, never the loaded instance, so
		/// even the Post hook cannot inspect what was fetched.
		/// </summary>
		public abstract void PreRetrieveObject(SecurityCredentials credentials, Type type, object id);

		public abstract void PostRetrieveObject(SecurityCredentials credentials, Type type, object id);

		public abstract void PreRetrieveObject(DBSession s, Type type, object id);

		public abstract void PostRetrieveObject(DBSession s, Type type, object id);

		/// <summary>
		/// These overloads differ from the previous four only by lockIdentifier, yet an observer
		/// that ignores it still has to override all four.
		/// </summary>
		public abstract void PreRetrieveObject(SecurityCredentials credentials, Type type, object id,
		                                       string lockIdentifier);

		public abstract void PostRetrieveObject(SecurityCredentials credentials, Type type, object id,
		                                        string lockIdentifier);

		public abstract void PreRetrieveObject(DBSession s, Type type, object id, string lockIdentifier);

		public abstract void PostRetrieveObject(DBSession s, Type type, object id, string lockIdentifier);

		/// <summary>
		/// Refresh is offered only with a DBSession; there is no credentials variant.
		/// </summary>
		public abstract void PreRefreshObject(DBSession s, object o);

		public abstract void PostRefreshObject(DBSession s, object o);

		/// <summary>
		/// Unlock identifies its target by type and id, like retrieval, not by the object itself.
		/// </summary>
		public abstract void PreUnlockObject(SecurityCredentials credentials, Type type, object id);

		public abstract void PostUnlockObject(SecurityCredentials credentials, Type type, object id);

		public abstract void PreUnlockObject(DBSession s, Type type, object id);

		public abstract void PostUnlockObject(DBSession s, Type type, object id);

		/// <summary>
		/// Collection retrieval widens step by step: type only, then parameters and orders, then
		/// pageSize, then pageNum. Each step has a credentials and a session variant, giving eight
		/// Pre/Post pairs in all.
		/// </summary>
		public abstract void PreRetrieveObjects(SecurityCredentials credentials, Type type);

		public abstract void PostRetrieveObjects(SecurityCredentials credentials, Type type);

		public abstract void PreRetrieveObjects(DBSession s, Type type);

		public abstract void PostRetrieveObjects(DBSession s, Type type);


		/// <summary>
		/// parameters and orders are non-generic IList, so their element types are not fixed by
		/// this contract and an observer reading them must cast each element itself.
		/// </summary>
		public abstract void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters,
		                                        IList orders);

		public abstract void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters,
		                                         IList orders);

		public abstract void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders);

		public abstract void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders);

		public abstract void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders,
		                                        int pageSize);

		public abstract void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters,
		                                         IList orders, int pageSize);

		public abstract void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize);

		public abstract void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize);

		/// <summary>
		/// pageSize and pageNum arrive as plain ints with no range applied here; a hook sees 0 or a
		/// negative value exactly as the caller passed it.
		/// </summary>
		public abstract void PreRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders,
		                                        int pageSize, int pageNum);

		public abstract void PostRetrieveObjects(SecurityCredentials credentials, Type type, IList parameters,
		                                         IList orders, int pageSize, int pageNum);

		public abstract void PreRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize,
		                                        int pageNum);

		public abstract void PostRetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize,
		                                         int pageNum);

		/// <summary>
		/// Unlike the object id of single retrieval, these overloads take a List&lt;int&gt; of keys
		/// and exist only with a DBSession.
		/// </summary>
		public abstract void PreRetrieveObjects(DBSession s, Type type, List<int> ids);

		public abstract void PostRetrieveObjects(DBSession s, Type type, List<int> ids);

		/// <summary>
		/// batchSize is passed through unchecked, like the paging values above.
		/// </summary>
		public abstract void PreRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize);

		public abstract void PostRetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize);

		public abstract void PreUpdateObject(SecurityCredentials credentials, object o);

		public abstract void PostUpdateObject(SecurityCredentials credentials, object o);

		public abstract void PreUpdateObject(DBSession s, object o);

		public abstract void PostUpdateObject(DBSession s, object o);

		public abstract void PreDeleteObject(SecurityCredentials credentials, object o);

		public abstract void PostDeleteObject(SecurityCredentials credentials, object o);

		public abstract void PreDeleteObject(DBSession s, object o);

		public abstract void PostDeleteObject(DBSession s, object o);

		/// <summary>
		/// Bulk deletion is described only by the hql string, so an observer learns which objects
		/// are affected only by reading that string.
		/// </summary>
		public abstract void PreDeleteObjects(SecurityCredentials credentials, string hql);

		public abstract void PostDeleteObjects(SecurityCredentials credentials, string hql);

		public abstract void PreDeleteObjects(DBSession s, string hql);

		public abstract void PostDeleteObjects(DBSession s, string hql);

		/// <summary>
		/// Merge, attach, detach and clear exist only in session form.
		/// </summary>
		public abstract void PreMerge(DBSession s, object o);

		public abstract void PostMerge(DBSession s, object o);

		public abstract void PreAttach(DBSession s, object o);

		public abstract void PostAttach(DBSession s, object o);

		/// <summary>
		/// With both an object and an IEnumerable overload, a list whose static type implements
		/// IEnumerable binds here, but the same list held in an object-typed variable binds to the
		/// single-object overload above.
		/// </summary>
		public abstract void PreAttach(DBSession s, IEnumerable objects);

		public abstract void PostAttach(DBSession s, IEnumerable objects);

		public abstract void PreDetach(DBSession s, object o);

		public abstract void PostDetach(DBSession s, object o);

		public abstract void PreDetach(DBSession s, IEnumerable objects);

		public abstract void PostDetach(DBSession s, IEnumerable objects);

		/// <summary>
		/// Clear passes nothing but the session.
		/// </summary>
		public abstract void PreClear(DBSession s);

		public abstract void PostClear(DBSession s);

		/// <summary>
		/// Batch updates carry the statement text and a Type; the hook receives no row count.
		/// </summary>
		public abstract void PreBatchUpdate(SecurityCredentials credentials, string sql, Type type);

		public abstract void PostBatchUpdate(SecurityCredentials credentials, string sql, Type type);

		public abstract void PreBatchUpdate(DBSession s, string sql, Type type);

		public abstract void PostBatchUpdate(DBSession s, string sql, Type type);

		/// <summary>
		/// The credentials variant has no setSecurityContext parameter; only the session variant
		/// below carries it.
		/// </summary>
		public abstract void PreExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName,
		                                         IList parameters);

		public abstract void PostExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName,
		                                          IList parameters);

		/// <summary>
		/// A default on an abstract method is taken from the static type at the call site: calling
		/// through an AbstractDataAccessObserver reference without the last argument passes true,
		/// whatever default an override declares, so overrides should repeat true to keep both call
		/// paths alike.
		/// </summary>
		public abstract void PreExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true);

		public abstract void PostExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true);

		public abstract void PreExecuteQuery(SecurityCredentials credentials, string queryString, IList parms);

		public abstract void PostExecuteQuery(SecurityCredentials credentials, string queryString, IList parms);

		public abstract void PreExecuteQuery(DBSession s, string queryString, IList parms);

		public abstract void PostExecuteQuery(DBSession s, string queryString, IList parms);

		public abstract void PreExecuteSQLQuery(DBSession s, string sql);

		public abstract void PostExecuteSQLQuery(DBSession s, string sql);

		/// <summary>
		/// TResult appears in no parameter, so C# cannot infer it; every call must name it, as in
		/// PreExecuteSQLQueryAsUniqueResult&lt;int&gt;(s, sql), and the override must be generic
		/// too. It can read typeof(TResult) to learn the requested type.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql);

		public abstract void PostExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql);

		/// <summary>
		/// Credentials form of the same generic hook; the same explicit type argument rule applies.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql);

		public abstract void PostExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql);

		public abstract void PreExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql);

		public abstract void PostExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql);

		/// <summary>
		/// T is likewise absent from the parameters and must be given explicitly at each call.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql);

		public abstract void PostExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql);

		public abstract void PreExecuteSQLQueryAsCollection(DBSession s, string sql);

		public abstract void PostExecuteSQLQueryAsCollection(DBSession s, string sql);

		public abstract void PreExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql);

		public abstract void PostExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql);

		/// <summary>
		/// This generic overload shares a name and parameters with the non-generic one above and
		/// coexists only because the generic arity differs; a call written without a type argument
		/// binds to the non-generic one.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql);

		public abstract void PostExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql);

		/// <summary>
		/// convertUtcToLocal defaults to false, with the same call-site rule for defaults as the
		/// procedure hooks.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false);

		public abstract void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false);

		public abstract void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false);

		public abstract void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false);

		/// <summary>
		/// Because a string and a string[] overload sit side by side, a call passing a bare null
		/// for the table argument is ambiguous and will not compile; it needs a cast to pick one.
		/// </summary>
		public abstract void PreExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false);

		public abstract void PostExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false);

		public abstract void PreExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false);

		public abstract void PostExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false);

		public abstract void PreExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms);

		public abstract void PostExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms);

		public abstract void PreExecuteNamedQuery(DBSession s, string queryName, IList parms);

		public abstract void PostExecuteNamedQuery(DBSession s, string queryName, IList parms);

		/// <summary>
		/// Takes only the session and a table identifier string; the generated value is not passed
		/// to either hook.
		/// </summary>
		public abstract void PreGetNextGeneratedId(DBSession session, string tableIdentifier);

		public abstract void PostGetNextGeneratedId(DBSession session, string tableIdentifier);

		/// <summary>
		/// The session-opening hooks get credentials and options but no DBSession, except the
		/// overload below that takes a parent.
		/// </summary>
		public abstract void PreOpenSession(SecurityCredentials credentials);

		public abstract void PostOpenSession(SecurityCredentials credentials);

		public abstract void PreOpenSystemSession(SecurityCredentials credentials);

		public abstract void PostOpenSystemSession(SecurityCredentials credentials);

		public abstract void PreOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType);

		public abstract void PostOpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType);

		/// <summary>
		/// oneTimeUse is passed through as given; these hooks add nothing to it.
		/// </summary>
		public abstract void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse);

		public abstract void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse);

		public abstract void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString);

		public abstract void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString);

		public abstract void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType);

		public abstract void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType);

		/// <summary>
		/// The only opening overload that also receives a DBSession, named parent.
		/// </summary>
		public abstract void PreOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent);

		public abstract void PostOpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent);

		public abstract void PreCloseSession(DBSession s);

		public abstract void PostCloseSession(DBSession s);

		/// <summary>
		/// Same as the plain close hooks plus the performFlush flag the caller chose.
		/// </summary>
		public abstract void PreCloseSession(DBSession s, bool performFlush);

		public abstract void PostCloseSession(DBSession s, bool performFlush);

		public abstract void PreConnect(DBSession s);

		public abstract void PostConnect(DBSession s);

		public abstract void PreDisconnect(DBSession s);

		public abstract void PostDisconnect(DBSession s);

		/// <summary>
		/// Connection hooks exist for a raw connection string and for a session; an observer
		/// covering both sources needs both overloads.
		/// </summary>
		public abstract void PreGetConnection(string connectionString);

		public abstract void PostGetConnection(string connectionString);

		public abstract void PreGetConnection(DBSession s);

		public abstract void PostGetConnection(DBSession s);

		/// <summary>
		/// Receives a plain IDbConnection rather than a DBSession, together with the statement
		/// text.
		/// </summary>
		public abstract void PreGetDataAdapter(IDbConnection connection, string sql);

		public abstract void PostGetDataAdapter(IDbConnection connection, string sql);

		/// <summary>
		/// Session lookup is keyed by a string only.
		/// </summary>
		public abstract void PreGetSession(string key);

		public abstract void PostGetSession(string key);

		public abstract void PreFlush(DBSession s);

		public abstract void PostFlush(DBSession s);
		
		public abstract void PreIsDirty(DBSession s);

		public abstract void PostIsDirty(DBSession s);

		public abstract void PreDoesSessionContain(DBSession s, object o);

		public abstract void PostDoesSessionContain(DBSession s, object o);

		public abstract void PreGetSessionState(DBSession s);

		public abstract void PostGetSessionState(DBSession s);
	
		/// <summary>
		/// Begin hooks take the DBSession, while commit, rollback and the status checks below take
		/// the DBTransaction instead.
		/// </summary>
		public abstract void PreBeginTransaction(DBSession s);

		public abstract void PostBeginTransaction(DBSession s);

		/// <summary>
		/// IsolationLevel is the System.Data enum; the overload above carries no level.
		/// </summary>
		public abstract void PreBeginTransaction(DBSession s, IsolationLevel isolationLevel);

		public abstract void PostBeginTransaction(DBSession s, IsolationLevel isolationLevel);

		/// <summary>
		/// Commit and rollback hooks see only the transaction object, so an observer that tracks
		/// which session a transaction came from has to remember it from the begin hook.
		/// </summary>
		public abstract void PreCommitTransaction(DBTransaction t);

		public abstract void PostCommitTransaction(DBTransaction t);

		public abstract void PreRollbackTransaction(DBTransaction t);

		public abstract void PostRollbackTransaction(DBTransaction t);

		public abstract void PreIsSessionOpen(DBSession s);

		public abstract void PostIsSessionOpen(DBSession s);

		public abstract void PreIsValidTransaction(DBTransaction t);

		public abstract void PostIsValidTransaction(DBTransaction t);

		public abstract void PreWasTransactionCommitted(DBTransaction t);

		public abstract void PostWasTransactionCommitted(DBTransaction t);

		public abstract void PreWasTransactionRolledBack(DBTransaction t);

		public abstract void PostWasTransactionRolledBack(DBTransaction t);

		/// <summary>
		/// From here most hooks take neither a session nor credentials, only the object, type or
		/// name the operation works on.
		/// </summary>
		public abstract void PreIsProxyInitialized(object o);

		public abstract void PostIsProxyInitialized(object o);

		public abstract void PreEvictFromProviderCache(Type type);

		public abstract void PostEvictFromProviderCache(Type type);

		/// <summary>
		/// Eviction by id also uses an object-typed key, matching the retrieval hooks.
		/// </summary>
		public abstract void PreEvictFromProviderCache(Type type, object id);

		public abstract void PostEvictFromProviderCache(Type type, object id);

		public abstract void PreAddAssembly(string assemblyName);

		public abstract void PostAddAssembly(string assemblyName);

		/// <summary>
		/// Both name and value arrive as strings; no typed conversion happens in this contract.
		/// </summary>
		public abstract void PreSetConfigProperty(string propertyName, string propertyValue);

		public abstract void PostSetConfigProperty(string propertyName, string propertyValue);

		public abstract void PreGetConfigProperty(string propertyName);

		public abstract void PostGetConfigProperty(string propertyName);

		public abstract void PreGetMappedClass(string className);

		public abstract void PostGetMappedClass(string className);

		/// <summary>
		/// Parameterless pair; the statuses themselves are not passed to the Post hook.
		/// </summary>
		public abstract void PreGetDBSessionPoolStatuses();

		public abstract void PostGetDBSessionPoolStatuses();

        /// <summary>
        /// DateTime is a value type, so each hook gets a copy; reassigning the parameter inside a
        /// hook leaves the caller's value unchanged.
        /// </summary>
        public abstract void PreToStoredDateTime(DateTime localDateTime);

		public abstract void PostToStoredDateTime(DateTime localDateTime);

		/// <summary>
		/// Adds the synchronizeWithServer flag to the conversion hooks; the converted value is not
		/// passed on.
		/// </summary>
		public abstract void PreToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer);

		public abstract void PostToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer);

        public abstract void PreToLocalDateTime(DateTime storedDateTime);

		public abstract void PostToLocalDateTime(DateTime storedDateTime);

		public abstract void PreToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer);

		public abstract void PostToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer);

		/// <summary>
		/// Only the localized flag is passed; the server time itself reaches neither hook.
		/// </summary>
		public abstract void PreGetCurrentServerTime(bool localized);

		public abstract void PostGetCurrentServerTime(bool localized);

		/// <summary>
		/// Activity-logging hooks take the session, named session here rather than s.
		/// </summary>
		public abstract void PreBeginAutoLogActivity(DBSession session);

		public abstract void PostBeginAutoLogActivity(DBSession session);

		public abstract void PreEndAutoLogActivity(DBSession session);

		public abstract void PostEndAutoLogActivity(DBSession session);

		/// <summary>
		/// DsnAction and the attribute string are passed as received.
		/// </summary>
		public abstract void PreConfigureDSN(string driverName, DsnAction dsnAction, string attributes);
		
		public abstract void PostConfigureDSN(string driverName, DsnAction dsnAction, string attributes);
		
		/// <summary>
		/// Parameterless pair, like the pool status hooks.
		/// </summary>
		public abstract void PreCreateBrariVanDSN();

		public abstract void PostCreateBrariVanDSN();

		public abstract void PreCleanupDatabaseConnections();

        /// <summary>
        /// Last Post hook of the contract; any new operation added below needs its own Pre and Post
        /// pair with matching parameters.
        /// </summary>
        public abstract void PostCleanupDatabaseConnections();

    }
}
