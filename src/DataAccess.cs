/*
 * Declares the abstract DataAccess component, the contract through which callers open database
 * sessions and transactions, create, load, save, query and delete objects, and run SQL or stored
 * procedures. The data operations are left to a concrete subclass. The static members are shared
 * by every subclass: a lazily built logging category and configuration manager, and accessors that
 * read and save this component's local and remote configuration under the fixed key
 * BrariVan.Core.DataAccess. Most operations come in pairs: one takes SecurityCredentials and the
 * other takes a DBSession the caller already opened through the session API, so one session can be
 * reused across several calls.
 */
using System;
using System.Collections;
using System.Diagnostics;

using System.Collections.Generic;

using System.Data;

using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Utility.CodeGeneration;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess {
	/// <summary>
	/// <para>
	/// This file provides an RampComponent named DataAccess.  The DataAccess component
	/// serves to connect RAMP with an underlying database.
	/// </para>
	/// </summary>
	[ComponentName("DataAccess"), ComponentType("Component")]
	public abstract class DataAccess : IComponent, IFrameworkComponent, IDisposable {

		// Logging category for the service.
		private static LoggingCategory _serviceLoggingCategory;

		// Configuration manager for this component.
		private static DataAccessConfigurationManager _configurationManager;

		/// <summary>
		/// Built on the first read with the category name DataAccess and returned from the static
		/// field afterwards. Because the field is static, every subclass and instance shares this
		/// one category.
		/// </summary>
		public static LoggingCategory ServiceLoggingCategory {
			[DebuggerNonUserCode()]
			get {
				if (_serviceLoggingCategory == null) {
					_serviceLoggingCategory = new LoggingCategory("DataAccess");
				}
				return _serviceLoggingCategory;
			}
		}

		#region Configuration Manager Methods

		/// <summary>
		/// Uses the same lazy pattern: the first read constructs a DataAccessConfigurationManager,
		/// and every later read returns that single shared instance.
		/// </summary>
		public static DataAccessConfigurationManager ConfigurationManager {
			[DebuggerNonUserCode()]
			get {
				if (_configurationManager == null) {
					_configurationManager = new DataAccessConfigurationManager();
				}
				return _configurationManager;
			}
		}

		#endregion

		/// <summary>
		/// Not cached: each read asks RampComponentConfiguration again for the section under this
		/// component's key. This differs from ConfigurationDefault below, which keeps the section
		/// it fetched first.
		/// </summary>
		public static ConfigurationSection Configuration {
			[DebuggerNonUserCode()]
			get {
				return RampComponentConfiguration.GetComponentConfiguration("BrariVan.Core.DataAccess");
			}
		}

		/// <summary>
		/// Remote counterpart of Configuration, also fetched anew on every read through the same
		/// component key.
		/// </summary>
		public static ConfigurationSection RemoteConfiguration {
			[DebuggerNonUserCode()]
			get {
				return RampComponentConfiguration.GetComponentRemoteConfiguration("BrariVan.Core.DataAccess");
			}
		}

		/// <summary>
		/// Stays null until ConfigurationDefault is first read, and then holds the section that
		/// read returned.
		/// </summary>
		private static ConfigurationSection _componentConfigurationDefault;

		/// <summary>
		/// Fetched once and then served from the field. If the lookup yields null, the field stays
		/// null and the next read performs the lookup again.
		/// </summary>
		public static ConfigurationSection ConfigurationDefault {
			[DebuggerNonUserCode()]
			get {
				if (_componentConfigurationDefault == null) {
					_componentConfigurationDefault = RampComponentConfiguration.GetComponentConfigurationDefault("BrariVan.Core.DataAccess");
				}
				return _componentConfigurationDefault;
			}
		}

		/// <summary>
		/// Writes the section back under the component key that Configuration reads. The cached
		/// ConfigurationDefault field is not touched, so it keeps its earlier copy.
		/// </summary>
		public static void SaveConfiguration(ConfigurationSection componentConfiguration) {
			RampComponentConfiguration.SaveComponentConfiguration("BrariVan.Core.DataAccess", componentConfiguration);
		}

		/// <summary>
		/// Remote counterpart of SaveConfiguration, saving under the same key that
		/// RemoteConfiguration reads.
		/// </summary>
		public static void SaveRemoteConfiguration(ConfigurationSection componentConfiguration) {
			RampComponentConfiguration.SaveComponentRemoteConfiguration("BrariVan.Core.DataAccess", componentConfiguration);
		}

		/// <summary>
		/// From here on most members are paired. The SecurityCredentials overload is given no
		/// session, so the implementation works from the credentials alone. The DBSession overload
		/// lets a caller run several operations on one session opened with OpenSession.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract object CreateObject(SecurityCredentials credentials,
			object o);

		[ComponentMethodType("visible")]
		public abstract object CreateObject(DBSession s, 
			object o);

		[ComponentMethodType("visible")]
		public abstract object CreateAndLoadObject(SecurityCredentials credentials,
			object o);

		[ComponentMethodType("visible")]
		public abstract object CreateAndLoadObject(DBSession s, 
			object o);

		[ComponentMethodType("visible")]
		public abstract void PersistObject(SecurityCredentials credentials,
			object o);

		[ComponentMethodType("visible")]
		public abstract void PersistObject(DBSession s, 
			object o);

		/// <summary>
		/// Retrieves a business object based on its type class and id from the database.
		/// </summary>
		/// <param name="type">The type of the object to retrieve.</param>
		/// <param name="id">An id object.</param>
		/// <returns>The requested BusinessObject.</returns>
		[ComponentMethodType("visible")]
		public abstract object RetrieveObject(SecurityCredentials credentials,
			Type type, 
			object id);

		[ComponentMethodType("visible")]
		public abstract object RetrieveObject(DBSession s, 
			Type type, 
			object id);

		/// <summary>
		/// Adds a lockIdentifier string to the lookup by type and id. UnlockObject below takes the
		/// same type and id pair but not the identifier.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract object RetrieveObject(SecurityCredentials credentials,
			Type type, 
			object id,
			string lockIdentifier);

		[ComponentMethodType("visible")]
		public abstract object RetrieveObject(DBSession s, 
			Type type, 
			object id,
			string lockIdentifier);

		/// <summary>
		/// RefreshObject takes only a DBSession, as do Merge, Attach, Detach and Clear below. A
		/// caller must therefore hold an open session to use any of them.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void RefreshObject(DBSession s, 
			object o);

		[ComponentMethodType("visible")]
		public abstract void UnlockObject(SecurityCredentials credentials, 
			Type type,
			object id);

		[ComponentMethodType("visible")]
		public abstract void UnlockObject(DBSession s, 
			Type type,
			object id);

		/// <summary>
		/// The RetrieveObjects overloads grow step by step: type only, then parameters and orders
		/// lists, then pageSize, then pageNum. The lists are untyped IList, so their element types
		/// are set by the implementation and not by these signatures.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(SecurityCredentials credentials, 
			Type type);
		
		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s, 
			Type type);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(SecurityCredentials credentials,
			Type type,
			IList parameters,
			IList orders);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s, 
			Type type,
			IList parameters,
			IList orders);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(SecurityCredentials credentials,
			Type type,
			IList parameters,
			IList orders,
			int pageSize);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s, 
			Type type,
			IList parameters,
			IList orders,
			int pageSize);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(SecurityCredentials credentials,
			Type type,
			IList parameters,
			IList orders,
			int pageSize,
			int pageNum);

		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s,
			Type type,
			IList parameters,
			IList orders,
			int pageSize,
			int pageNum);

		/// <summary>
		/// Takes ids as a List&lt;int&gt;, so this form suits only integer keys. This form and the
		/// batchSize form below exist only with a session.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s, 
				Type type,
				List<int> ids);

		/// <summary>
		/// This signature enforces no range on batchSize. DataAccessConstants separately defines an
		/// in-clause batch size setting with a default of 500 and a maximum of 2000.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract IList RetrieveObjects(DBSession s, 
				Type type,
				List<int> ids,
				int batchSize);

		[ComponentMethodType("visible")]
		public abstract void UpdateObject(SecurityCredentials credentials,
			object o);

		[ComponentMethodType("visible")]
		public abstract void UpdateObject(DBSession s, 
			object o);

		/// <summary>
		/// Deletes a single business object.  The object cannot be a specific
		/// family member of a part if more generecic family members exist.
		/// </summary>
		/// <param name="o">The business object to delete.</param>
		[ComponentMethodType("visible")]
		public abstract void DeleteObject(SecurityCredentials credentials,
			object o);

        [ComponentMethodType("visible")]
        public abstract void DeleteObject(DBSession s, 
			object o);

		/// <summary>
		/// Takes a query string named hql instead of objects, so that query text chooses what is
		/// deleted.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void DeleteObjects(SecurityCredentials credentials,
			string hql);

		[ComponentMethodType("visible")]
		public abstract void DeleteObjects(DBSession s, string hql);

		/// <summary>
		/// Update a persisted object while it may still be part of a session. This differs from 
		/// Update which may fail if it is remembering that the current object is open in another 
		/// session.
		/// </summary>
		/// <param name="s">The database session.</param>
		/// <param name="o">The persisted object to update.</param>
		/// <returns>The merged object.</returns>
		[ComponentMethodType("visible")]
		public abstract object Merge(DBSession s, object o);

		/// <summary>
		/// Attach and Detach each accept either one object or an IEnumerable. A collection held in
		/// a variable typed as object binds to the single-object overload at compile time, because
		/// overloads are chosen by the static type.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void Attach(DBSession s, object o);

		[ComponentMethodType("visible")]
		public abstract void Attach(DBSession s, IEnumerable objects);

		[ComponentMethodType("visible")]
		public abstract void Detach(DBSession s, object o); 

		[ComponentMethodType("visible")]
		public abstract void Detach(DBSession s, IEnumerable objects); 

		/// <summary>
		/// Clear residents child caches without disturbing the tracked objects.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void Clear(DBSession s);


		/// <summary>
		/// Updates many objects of the same type.  This call is more efficient
		/// than doing individual updates.
		/// </summary>
		/// <param name="sql">The sql update string.</param>
		/// <param name="type">The type of object to bulk update.</param>
		/// <returns>The number of effected rows from the update.</returns>
		[ComponentMethodType("visible")]
        public abstract int BatchUpdate(SecurityCredentials credentials, 
			string sql, 
			Type type);

        [ComponentMethodType("visible")]
        public abstract int BatchUpdate(DBSession s, 
			string sql, 
			Type type);

		/// <summary>
		/// This credentials form has no setSecurityContext parameter, unlike the DBSession overload
		/// below.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract object ExecuteProcedure(SecurityCredentials credentials,
			string name, 
			string returnParameterName,
			IList parameters);

		/// <summary>
		/// setSecurityContext defaults to true. Defaults on an abstract member are bound at the
		/// call site from the declared type, so a call through a DataAccess reference passes true
		/// even if an override declares a different default.
		/// </summary>
		[ComponentMethodType("visible")]
        public abstract object ExecuteProcedure(DBSession s, 
			string name, 
			string returnParameterName,
			IList parameters,
			bool setSecurityContext = true);

		/// <summary>
		/// ExecuteQuery passes its parameters as an IList alongside the query text. The
		/// ExecuteSQLQuery family below takes only a finished sql string with no separate parameter
		/// list.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract IList ExecuteQuery(SecurityCredentials credentials, 
			string queryString, 
			IList parms);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteQuery(DBSession s,
			string queryString, 
			IList parms);


		/// <summary>
		/// Returns an int, unlike the collection and unique-result variants that follow.
		/// ExecuteSQLQuery itself has only a session form.
		/// </summary>
		[ComponentMethodType("visible")]
        public abstract int ExecuteSQLQuery(DBSession s,
			string sql);

		/// <summary>
		/// TResult appears only in the return type, so it cannot be inferred from the arguments.
		/// Callers must name it explicitly, for example ExecuteSQLQueryAsUniqueResult&lt;int&gt;(s,
		/// sql).
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract TResult ExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, 
			string sql);

		[ComponentMethodType("visible")]
		public abstract TResult ExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, 
			string sql);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteSQLQueryAsCollectionWithAliases(DBSession s,
			string sql);

		/// <summary>
		/// The element type T is likewise given only explicitly. This form and the alias and
		/// generic collection forms exist only with a session.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract IList<T> ExecuteSQLQueryAsEntityCollection<T>(DBSession s,
			string sql);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteSQLQueryAsCollection(DBSession s, 
			string sql);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteSQLQueryAsCollection(SecurityCredentials credentials, 
			string sql);

		[ComponentMethodType("visible")]
		public abstract IList<TResult> ExecuteSQLQueryAsCollection<TResult>(DBSession s,
			string sql);

		/// <summary>
		/// convertUtcToLocal defaults to false. A null literal for the table argument does not
		/// compile, because it matches both this string overload and the string[] overload below,
		/// and neither type converts to the other.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract DataSet ExecuteSQLQueryAsDataSet(DBSession s, 
			string sql, 
			string tableName,
			bool convertUtcToLocal = false);

		[ComponentMethodType("visible")]
		public abstract DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, 
			string sql, 
			string tableName,
			bool convertUtcToLocal = false);

		[ComponentMethodType("visible")]
		public abstract DataSet ExecuteSQLQueryAsDataSet(DBSession s, 
			string sql, 
			string[] tables,
			bool convertUtcToLocal = false);

		[ComponentMethodType("visible")]
		public abstract DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, 
			string sql, 
			string[] tables,
			bool convertUtcToLocal = false);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteNamedQuery(SecurityCredentials credentials,
			string queryName, 
			IList parms);

		[ComponentMethodType("visible")]
		public abstract IList ExecuteNamedQuery(DBSession s,
			string queryName, 
			IList parms);

		[ComponentMethodType("visible")]
		public abstract int GetNextGeneratedId(DBSession session,
			string tableIdentifier);

		//
		// session API
		//

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSession(SecurityCredentials credentials);

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSystemSession(SecurityCredentials credentials);

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSystemSession(SecurityCredentials credentials,
			ConnectionType connectionType);

		/// <summary>
		/// oneTimeUse is a plain flag. The later overloads add either a raw connection string or a
		/// ConnectionType, and the last also takes a parent DBSession.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract DBSession OpenSession(SecurityCredentials credentials,
			bool oneTimeUse);

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSession(SecurityCredentials credentials,
			bool oneTimeUse,
			String connectionString);

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSession(SecurityCredentials credentials,
			bool oneTimeUse,
			ConnectionType connectionType);

		[ComponentMethodType("visible")]
		public abstract DBSession OpenSession(SecurityCredentials credentials,
			bool oneTimeUse,
			ConnectionType connectionType,
			DBSession parent);

		[ComponentMethodType("visible")]
		public abstract void CloseSession(DBSession s);

		/// <summary>
		/// The one-argument CloseSession leaves the flush choice to the implementation, while this
		/// form lets the caller decide through performFlush.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void CloseSession(DBSession s,
			bool performFlush);

		[ComponentMethodType("visible")]
		public abstract void Connect(DBSession s);

		[ComponentMethodType("visible")]
		public abstract void Disconnect(DBSession s);

		[ComponentMethodType("visible")]
		public abstract IDbConnection GetConnection(string connectionString);

		[ComponentMethodType("visible")]
		public abstract IDbConnection GetConnection(DBSession s);

		[ComponentMethodType("visible")]
		public abstract IDataAdapter GetDataAdapter(IDbConnection connection, string sql);

		[ComponentMethodType("visible")]
		public abstract DBSession GetSession(string key);

		[ComponentMethodType("visible")]
		public abstract void Flush(DBSession s);

		[ComponentMethodType("visible")]
		public abstract bool IsDirty(DBSession s);

		[ComponentMethodType("visible")]
		public abstract bool DoesSessionContain(DBSession s,
			object o);

		[ComponentMethodType("visible")]
		public abstract ObjectState GetSessionState(DBSession s);

		//
		// transaction API
		//

		[ComponentMethodType("visible")]
		public abstract DBTransaction BeginTransaction(DBSession s);

		/// <summary>
		/// Lets the caller pick a System.Data IsolationLevel, whereas the single-argument form
		/// leaves the level to the implementation.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract DBTransaction BeginTransaction(DBSession s, 
			IsolationLevel isolationLevel);
	
		/// <summary>
		/// Commit and rollback take the DBTransaction returned by BeginTransaction.
		/// WasTransactionCommitted and WasTransactionRolledBack below report on that same object
		/// afterwards.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void CommitTransaction(DBTransaction t);

		[ComponentMethodType("visible")]
		public abstract void RollbackTransaction(DBTransaction t);

		[ComponentMethodType("visible")]
		public abstract bool IsSessionOpen(DBSession s);

		[ComponentMethodType("visible")]
		public abstract bool IsValidTransaction(DBTransaction t);

		[ComponentMethodType("visible")]
		public abstract bool WasTransactionCommitted(DBTransaction t);

		[ComponentMethodType("visible")]
		public abstract bool WasTransactionRolledBack(DBTransaction t);

		[ComponentMethodType("visible")]
		public abstract bool IsProxyInitialized(object o);

		[ComponentMethodType("visible")]
		public abstract void EvictFromProviderCache(Type type);

		/// <summary>
		/// Narrows eviction to a single id of the type, while the overload above takes only the
		/// type.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void EvictFromProviderCache(Type type, object id);

		[ComponentMethodType("visible")]
		public abstract void AddAssembly(string assemblyName);

		[ComponentMethodType("visible")]
		public abstract void SetConfigProperty(string propertyName, string propertyValue);

		[ComponentMethodType("visible")]
		public abstract string GetConfigProperty(string propertyName);

		[ComponentMethodType("visible")]
		public abstract MappedClass GetMappedClass(string className);

		[ComponentMethodType("visible")]
		public abstract IList GetDBSessionPoolStatuses();

		/// <summary>
		/// ToStoredDateTime and ToLocalDateTime are the two directions of one conversion. Each has
		/// an overload that adds a synchronizeWithServer flag.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract DateTime ToStoredDateTime(DateTime localDateTime);

		[ComponentMethodType("visible")]
		public abstract DateTime ToStoredDateTime(DateTime localDateTime,
			bool synchronizeWithServer);

		[ComponentMethodType("visible")]
		public abstract DateTime ToLocalDateTime(DateTime storedDateTime);

		[ComponentMethodType("visible")]
		public abstract DateTime ToLocalDateTime(DateTime storedDateTime,
			bool synchronizeWithServer);

		[ComponentMethodType("visible")]
		public abstract DateTime GetCurrentServerTime(bool localized);

		/// <summary>
		/// Begin and end are separate calls on the same DBSession, so a caller brackets the logged
		/// work between them.
		/// </summary>
		[ComponentMethodType("visible")]
		public abstract void BeginAutoLogActivity(DBSession session);

		[ComponentMethodType("visible")]
		public abstract void EndAutoLogActivity(DBSession session);

		[ComponentMethodType("visible")]
		public abstract bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes);

		[ComponentMethodType("visible")]
		public abstract bool CreateBrariVanDSN();
		
		#region Abstract Methods

		/// <summary>
		/// Observer and the lifecycle members below carry no ComponentMethodType attribute, unlike
		/// the data operations above.
		/// </summary>
		public abstract AbstractDataAccessObserver Observer { get; set; }

		public abstract void OnDispose();
		public abstract void OnInit(object initData);
		public abstract void OnReinit(object initData);
		public abstract void OnRegister();
		public abstract void OnRelease();
		public abstract InstanceInformation GetInstanceInformation();
		/// <summary>
		/// Dispose is abstract, so the subclass meets the IDisposable contract entirely. OnDispose
		/// is a separate member, and nothing in this class calls it.
		/// </summary>
		public abstract void Dispose();

		[ComponentMethodType("visible")]
		public abstract void CleanupDatabaseConnections();

		/// <summary>
		/// Host and Port are abstract settable properties; this class stores no host or port of its
		/// own.
		/// </summary>
		public abstract String Host { get; set; }
		public abstract int Port { get; set; }

		#endregion
	}
}
