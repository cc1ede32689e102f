/*
 * Manages the sessions, transactions, connection pools and mapping configuration behind the
 * NHibernate data access delegate. The provider state is static: it is built lazily under
 * ProviderLock on first use and replaced wholesale by OnReinit. Open sessions and transactions
 * live in static dictionaries, and each dictionary is locked for every access. A DBSession is
 * registered by OpenSession. Connect gives it a pooled or private connection plus an NHibernate
 * session, and Disconnect hands the connection back. CloseSession unregisters it together with the
 * transactions begun on it. Child sessions use the root session's NHibernate session and
 * connection, and ConvertException maps provider failures onto the DataAccess exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Xml;

using NHibernate;

using NHibernate.Engine;
using NHibernate.Mapping;

using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// The NHibernate implementation of IDataAccessSecureDelegator that DataAccessStandard hands
    /// every call to. An instance holds nothing itself, so one is created for every DataAccess;
    /// the provider state (configuration, session factory, pools and the registries of open
    /// sessions and transactions) is built once per process and rebuilt by OnReinit.
    /// </summary>
    public partial class DataAccessSecureDelegator : IDataAccessSecureDelegator
    {
        #region Provider State

        /// <summary>
        /// What NHibernate and the pools need, built together from the configuration.
        /// </summary>
        private sealed class ProviderState
        {
            /// <summary>
            /// The configuration is kept after the factory is built, so AddAssembly and
            /// SetConfigProperty can change it and build a new factory from it.
            /// </summary>
            public NHibernate.Cfg.Configuration Configuration;
            /// <summary>
            /// RebuildSessionFactory replaces this in place. The pools keep the factory they were
            /// built with and use it only to create driver connections.
            /// </summary>
            public ISessionFactoryImplementor SessionFactory;
            public GeneralConfiguration General;
            public NHibernateConfiguration NHibernate;
            /// <summary>
            /// Null when no interceptor class is configured. Otherwise every new NHibernate session
            /// gets its own instance of this type.
            /// </summary>
            public Type InterceptorType;
            public ConnectionPool DefaultPool;
            public ConnectionPool SystemPool;
        }

        /// <summary>
        /// A DBSession's NHibernate session and the connection it runs on. A child shares its
        /// parent's session and connection, so both are read through Root.
        /// </summary>
        private sealed class SessionEntry
        {
            public DBSession DBSession;
            /// <summary>
            /// Set only for a child session. Root follows Parent links up to the top, so a chain of
            /// children all share one session and connection.
            /// </summary>
            public SessionEntry Parent;
            /// <summary>
            /// Null until the first Connect, kept across Disconnect and Reconnect, and set back to
            /// null by CloseSession. A child's entry never gets one.
            /// </summary>
            public ISession Session;
            public DbConnection Connection;
            /// <summary>
            /// Set when the connection came from a pool. It is null for a session on its own
            /// connection string, whose connection is closed rather than given back.
            /// </summary>
            public PooledConnection Pooled;
            /// <summary>
            /// Non-null only for sessions opened with an explicit connection string. In Connect it
            /// chooses between a private connection and a pool.
            /// </summary>
            public string ConnectionString;

            public SessionEntry Root
            {
                get { return Parent == null ? this : Parent.Root; }
            }
        }

        private sealed class TransactionEntry
        {
            public ITransaction Transaction;
            /// <summary>
            /// The entry of the DBSession the transaction was begun on, so CloseSession can drop
            /// that session's transactions.
            /// </summary>
            public SessionEntry Owner;
        }

        /// <summary>
        /// Null until first use. After that it is replaced only under ProviderLock, by OnReinit.
        /// </summary>
        private static ProviderState _provider;
        private static readonly object ProviderLock = new object();
        /// <summary>
        /// Keyed by DBSession.SessionKey, a new GUID string for each session.
        /// </summary>
        private static readonly Dictionary<string, SessionEntry> Sessions = new Dictionary<string, SessionEntry>();
        /// <summary>
        /// Keyed by DBTransaction.TransactionObject, the number assigned in BeginTransaction.
        /// </summary>
        private static readonly Dictionary<int, TransactionEntry> Transactions = new Dictionary<int, TransactionEntry>();
        /// <summary>
        /// Process-wide counters advanced with Interlocked.Increment, so numbers are unique across
        /// threads and the first one handed out is 1.
        /// </summary>
        private static int _lastTransactionNumber;
        private static int _lastConnectionNumber;

        private static ProviderState Provider
        {
            get
            {
                // The unlocked test keeps the usual path free of locking. The second test under
                // the lock stops two threads that both saw null from building the provider twice.
                if (_provider == null)
                {
                    lock (ProviderLock)
                    {
                        if (_provider == null)
                        {
                            _provider = BuildProvider();
                        }
                    }
                }
                return _provider;
            }
        }

        private static ProviderState BuildProvider()
        {
            Stopwatch callStack = Log.TraceIn(DataAccess.ServiceLoggingCategory);
            try
            {
                ProviderState provider = new ProviderState();
                provider.General = DataAccess.ConfigurationManager.General;
                provider.NHibernate = DataAccess.ConfigurationManager.NHibernate;
                // Logging is configured before the factory is built, so NHibernate's log4net
                // output during BuildSessionFactory already follows it.
                ConfigureProviderLogging(provider.NHibernate.LoggingConfiguration);

                NHibernate.Cfg.Configuration configuration = new NHibernate.Cfg.Configuration();
                configuration.SetProperty(DataAccessConstants.NHibernateDialect, provider.NHibernate.Dialect);
                configuration.SetProperty(DataAccessConstants.NHibernateConnectionDriverClass, provider.NHibernate.DriverClass);
                // NHibernate's own connection string is the default pool's. System sessions still
                // reach the system pool's database, because Connect hands NHibernate an explicit
                // connection.
                configuration.SetProperty(DataAccessConstants.NHibernateConnectionString, provider.General.DefaultDBSessionPool.ConnectionString);
                if (ValueUtility.IsNotEmptyOrNullString(provider.NHibernate.ConnectionProvider))
                {
                    configuration.SetProperty(DataAccessConstants.NHibernateConnectionProvider, provider.NHibernate.ConnectionProvider);
                }
                configuration.SetProperty(DataAccessConstants.NHibernateQuerySubstitutions, DataAccessConstants.NHibernateQuerySubstitutionsValues);
                // The bool text is lowercased, so True becomes true.
                configuration.SetProperty(DataAccessConstants.NHibernateShowSQL, provider.NHibernate.ShowSQL.ToString().ToLower());
                configuration.SetProperty(DataAccessConstants.NHibernateCommandTimeout, provider.General.DefaultCommandTimeout.ToString());
                configuration.SetProperty(DataAccessConstants.NHibernateUseProxyValidator, provider.NHibernate.UseProxyValidator.ToString().ToLower());
                configuration.SetProperty(DataAccessConstants.NHibernateGenerateStatistics, provider.NHibernate.GenerateStatistics.ToString().ToLower());
                // The cache settings, the query cache included, are set only when a cache provider
                // is named.
                if (ValueUtility.IsNotEmptyOrNullString(provider.NHibernate.CacheProvider))
                {
                    configuration.SetProperty(DataAccessConstants.NHibernateCacheProvider, provider.NHibernate.CacheProvider);
                    configuration.SetProperty(DataAccessConstants.NHibernateCacheExpiration, provider.NHibernate.CacheExpiration.ToString());
                    configuration.SetProperty(DataAccessConstants.NHibernateUseQueryCache, "true");
                }
                // Assemblies is a comma-separated list. Each name is trimmed, and blank items,
                // such as the middle one in A,,B or one after a trailing comma, are skipped.
                foreach (string assemblyName in provider.General.Assemblies.Split(','))
                {
                    if (ValueUtility.IsNotEmptyOrNullString(assemblyName.Trim()))
                    {
                        configuration.AddAssembly(assemblyName.Trim());
                    }
                }
                provider.Configuration = configuration;
                // The factory is built after every mapping assembly has been added. Mappings added
                // later need RebuildSessionFactory.
                provider.SessionFactory = (ISessionFactoryImplementor)configuration.BuildSessionFactory();
                if (ValueUtility.IsNotEmptyOrNullString(provider.NHibernate.InterceptorClass))
                {
                    // The true argument makes Type.GetType throw when the class cannot be found,
                    // so a wrong interceptor name fails initialisation rather than the first
                    // Connect.
                    provider.InterceptorType = Type.GetType(provider.NHibernate.InterceptorClass, true);
                }
                // Neither pool opens a connection here; entries are created on the first Take.
                provider.DefaultPool = new ConnectionPool(DBConnectionType.Default, provider.General.DefaultDBSessionPool, provider.General.ConnectionBlockingTimeout, provider.SessionFactory);
                provider.SystemPool = new ConnectionPool(DBConnectionType.System, provider.General.SystemDBSessionPool, provider.General.ConnectionBlockingTimeout, provider.SessionFactory);
                return provider;
            }
            catch (BaseException)
            {
                // A BaseException passes through unchanged, and any other failure is logged and
                // wrapped as InitializationError. Since the exception leaves Provider, _provider
                // stays null and the next access tries again.
                throw;
            }
            catch (Exception e)
            {
                Log.Error(DataAccess.ServiceLoggingCategory, e);
                throw new DataAccessException(e, DataAccessErrorCode.InitializationError);
            }
            finally
            {
                Log.TraceOut(DataAccess.ServiceLoggingCategory, callStack);
            }
        }

        private static void ConfigureProviderLogging(XmlDocument loggingConfiguration)
        {
            if (loggingConfiguration != null)
            {
                // The configuration is applied to the log4net repository that serves the
                // NHibernate assembly.
                log4net.Config.XmlConfigurator.Configure(
                    log4net.LogManager.GetRepository(typeof(ISession).Assembly), loggingConfiguration.DocumentElement);
            }
        }

        /// <summary>
        /// Builds a new session factory after the configuration was changed; sessions already
        /// open keep the factory they were opened with.
        /// </summary>
        private static void RebuildSessionFactory()
        {
            lock (ProviderLock)
            {
                // Monitor locks are re-entrant, so a lazy build through Provider can also run
                // inside this lock. Sessions opened after the rebuild use the new factory.
                ProviderState provider = Provider;
                provider.SessionFactory = (ISessionFactoryImplementor)provider.Configuration.BuildSessionFactory();
            }
        }

        #endregion Provider State

        #region Connection Pools

        private sealed class PooledConnection
        {
            /// <summary>
            /// Lets ReleaseConnection give the entry back to the pool it came from, even after
            /// OnReinit has replaced the pools.
            /// </summary>
            public ConnectionPool Pool;
            public DBConnection Handle;
            public DbConnection Connection;
        }

        /// <summary>
        /// A pool of numbered DBConnection entries on open connections, at most Capacity of them
        /// in use at once.
        /// </summary>
        private sealed class ConnectionPool
        {
            /// <summary>
            /// Grows up to _capacity entries and never shrinks. An entry is reused once its handle
            /// is not in use.
            /// </summary>
            private readonly List<PooledConnection> _entries = new List<PooledConnection>();
            private readonly DBConnectionType _type;
            private readonly string _connectionString;
            private readonly int _capacity;
            private readonly bool _blocking;
            private readonly long _timeoutInterval;
            private readonly double _blockingTimeout;
            private readonly ISessionFactoryImplementor _sessionFactory;

            public ConnectionPool(DBConnectionType type, DBSessionPoolConfiguration configuration, double blockingTimeout, ISessionFactoryImplementor sessionFactory)
            {
                _type = type;
                _connectionString = configuration.ConnectionString;
                // Capacity and timeout interval arrive as strings. A non-numeric value throws
                // here, during BuildProvider, and becomes InitializationError.
                _capacity = int.Parse(configuration.ConnectionPoolCapacity);
                // Any block mode other than the NonBlocking constant counts as blocking.
                _blocking = !DataAccessConstants.NonBlocking.Equals(configuration.BlockMode);
                _timeoutInterval = long.Parse(configuration.ConnectionTimeoutInterval);
                _blockingTimeout = blockingTimeout;
                _sessionFactory = sessionFactory;
            }

            public PooledConnection Take()
            {
                PooledConnection entry = null;
                lock (_entries)
                {
                    // There is one deadline for the whole wait, so wake-ups never extend it. For
                    // example, with a blocking timeout of 5000 ms, a thread woken after 3000 ms
                    // waits at most 2000 ms more.
                    DateTime deadline = DateTime.UtcNow.AddMilliseconds(_blockingTimeout);
                    while (entry == null)
                    {
                        // A free existing entry is preferred. A new one is made only when none is
                        // free and the pool is below capacity.
                        entry = _entries.Find(e => !e.Handle.InUse);
                        if (entry == null && _entries.Count < _capacity)
                        {
                            entry = NewEntry();
                        }
                        if (entry == null)
                        {
                            if (!_blocking)
                            {
                                throw new DBConnectionUnavailableException(DataAccessErrorCode.ConnectionPoolFullError);
                            }
                            TimeSpan remaining = deadline - DateTime.UtcNow;
                            // Monitor.Wait releases the lock while waiting and returns false on
                            // timeout. After a PulseAll from GiveBack the loop searches again,
                            // because another waiter may have taken the freed entry first.
                            if (remaining <= TimeSpan.Zero || !Monitor.Wait(_entries, remaining))
                            {
                                throw new DBConnectionUnavailableException(DataAccessErrorCode.BlockingModeTimeoutError);
                            }
                        }
                    }
                    // The entry is marked in use while the lock is still held, so no other thread
                    // can pick the same entry.
                    entry.Handle.MarkAsInUse();
                }
                try
                {
                    // The open happens outside the lock, so a slow open does not hold up other
                    // takers or GiveBack. A connection closed by CloseUnused or by expiry is
                    // reopened here.
                    if (entry.Connection.State != ConnectionState.Open)
                    {
                        entry.Connection.Open();
                    }
                }
                catch
                {
                    // A failed open hands the entry back, so it is not left marked in use.
                    GiveBack(entry);
                    throw;
                }
                return entry;
            }

            public void GiveBack(PooledConnection entry)
            {
                lock (_entries)
                {
                    entry.Handle.MarkAsNotInUse();
                    // Every waiting Take is woken, and each one searches the entries again.
                    Monitor.PulseAll(_entries);
                }
            }

            public DBSessionPoolStatus Status
            {
                get
                {
                    lock (_entries)
                    {
                        return new DBSessionPoolStatus(_type, _entries.Count, _entries.FindAll(e => !e.Handle.InUse).Count);
                    }
                }
            }

            /// <summary>
            /// Closes the connections of the entries not in use; they open again when taken.
            /// </summary>
            public void CloseUnused()
            {
                lock (_entries)
                {
                    // Only free entries are closed. Entries in use keep their connections, and
                    // closed ones reopen on their next Take.
                    foreach (PooledConnection entry in _entries.FindAll(e => !e.Handle.InUse))
                    {
                        entry.Connection.Close();
                    }
                }
            }

            private PooledConnection NewEntry()
            {
                PooledConnection entry = new PooledConnection();
                entry.Pool = this;
                entry.Connection = CreateConnection(_sessionFactory, _connectionString);
                // The counter is shared with the private connections Connect makes, so every
                // DBConnection handle gets a distinct number.
                entry.Handle = new DBConnection(Interlocked.Increment(ref _lastConnectionNumber));
                entry.Handle.ConnectionString = _connectionString;
                entry.Handle.Type = _type;
                entry.Handle.TimeoutInterval = _timeoutInterval;
                // When the handle's expiration event fires, the connection is closed only if the
                // entry is still free. The check runs under the pool lock, so it cannot overlap
                // with Take marking the entry in use.
                entry.Handle.ExpirationEvent += delegate(object connection, DBConnectionExpirationEventArgs expirationArgs)
                {
                    lock (_entries)
                    {
                        if (!entry.Handle.InUse)
                        {
                            entry.Handle.StopExpirationTimer();
                            entry.Connection.Close();
                        }
                    }
                };
                // Take calls NewEntry while holding the pool lock, so this Add needs no lock of
                // its own.
                _entries.Add(entry);
                return entry;
            }
        }

        private static DbConnection CreateConnection(ISessionFactoryImplementor sessionFactory, string connectionString)
        {
            // The connection is of the configured driver class and is returned unopened.
            DbConnection connection = sessionFactory.ConnectionProvider.Driver.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        private static ConnectionPool PoolOf(DBConnectionType type)
        {
            // Any type other than System uses the default pool.
            return type == DBConnectionType.System ? Provider.SystemPool : Provider.DefaultPool;
        }

        #endregion Connection Pools

        #region Service

        public InstanceInformation GetInstanceInformation()
        {
            return new InstanceInformation("DataAccess", ComponentInstanceType.Standard, Environment.MachineName, -1);
        }

        public void OnInit(object initData)
        {
            // Reading Provider builds the provider state now, so configuration errors show up at
            // initialisation rather than on the first call.
            ProviderState provider = Provider;
        }

        /// <summary>
        /// Builds the provider state again from the configuration; the old pools' unused
        /// connections are closed, and sessions already open keep what they hold.
        /// </summary>
        public void OnReinit(object initData)
        {
            lock (ProviderLock)
            {
                ProviderState old = _provider;
                // The new state is built before the old one is dropped. If BuildProvider throws,
                // _provider keeps the old state.
                _provider = BuildProvider();
                if (old != null)
                {
                    // Only the old pools' unused connections are closed. Connections still held by
                    // sessions go back to their old pool through PooledConnection.Pool.
                    old.DefaultPool.CloseUnused();
                    old.SystemPool.CloseUnused();
                }
            }
        }

        public void OnRegister()
        {
        }

        public void OnRelease()
        {
        }

        /// <summary>
        /// An instance holds no resources of its own; the provider state outlives it.
        /// </summary>
        public void OnDispose()
        {
        }

        public void Dispose()
        {
            OnDispose();
        }

        public void CleanupDatabaseConnections()
        {
            // The entries remain after their connections close, and they reopen on demand.
            Provider.DefaultPool.CloseUnused();
            Provider.SystemPool.CloseUnused();
        }

        #endregion Service

        #region Sessions

        public DBSession OpenSession(SecurityCredentials credentials)
        {
            // The public overloads differ only in the arguments they pass. None of them connects
            // unless ConnectionType.Connected is given.
            return OpenSession(credentials, false, ConnectionType.Disconnected, DBConnectionType.Default, null, null);
        }

        public DBSession OpenSystemSession(SecurityCredentials credentials)
        {
            return OpenSession(credentials, false, ConnectionType.Disconnected, DBConnectionType.System, null, null);
        }

        public DBSession OpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType)
        {
            return OpenSession(credentials, false, connectionType, DBConnectionType.System, null, null);
        }

        public DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse)
        {
            return OpenSession(credentials, oneTimeUse, ConnectionType.Disconnected, DBConnectionType.Default, null, null);
        }

        public DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString)
        {
            // The oneTimeUse argument is not passed on; true is. The session runs on its own
            // connection to connectionString, outside the pools.
            return OpenSession(credentials, true, ConnectionType.Disconnected, DBConnectionType.Default, null, connectionString);
        }

        public DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType)
        {
            return OpenSession(credentials, oneTimeUse, connectionType, DBConnectionType.Default, null, null);
        }

        public DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent)
        {
            return OpenSession(credentials, oneTimeUse, connectionType, DBConnectionType.Default, parent, null);
        }

        /// <summary>
        /// A child (parent not null) takes its parent's type, connection and transaction; a
        /// session on a connection string runs outside the pools.
        /// </summary>
        private DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType,
            DBConnectionType type, DBSession parent, string connectionString)
        {
            try
            {
                SessionEntry entry = new SessionEntry();
                entry.ConnectionString = connectionString;
                DBSession s;
                if (parent != null)
                {
                    // GetEntry throws if the parent is not an open, registered session, before the
                    // child is registered.
                    entry.Parent = GetEntry(parent);
                    s = new DBSession(parent, Guid.NewGuid().ToString());
                    // A child starts disconnected even when its parent is connected. Connect on
                    // the child copies the root's connection handle.
                    s.IsConnected = false;
                }
                else
                {
                    s = new DBSession(Guid.NewGuid().ToString());
                    // Type, OneTimeUse and Credentials are set here only for a session without a
                    // parent.
                    s.Type = type;
                    s.OneTimeUse = oneTimeUse;
                    s.Credentials = credentials;
                }
                s.IsOpen = true;
                // The default timeout for ADO.NET commands that run outside NHibernate, such as
                // DataSet loads and procedures.
                s.NonProviderCommandTimeout = Provider.General.DefaultCommandTimeout;
                entry.DBSession = s;
                // The session is registered before connecting because Connect looks it up through
                // GetEntry.
                lock (Sessions)
                {
                    Sessions.Add(s.SessionKey, entry);
                }
                if (connectionType == ConnectionType.Connected)
                {
                    try
                    {
                        Connect(s);
                    }
                    catch
                    {
                        // A failed connect unregisters the session. The DBSession object still has
                        // IsOpen set, but later calls fail in GetEntry with InvalidSessionError.
                        lock (Sessions)
                        {
                            Sessions.Remove(s.SessionKey);
                        }
                        throw;
                    }
                }
                return s;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                // A BaseException passes through the clause above; anything else is wrapped as
                // OpenSessionError.
                throw new DataAccessException(e, DataAccessErrorCode.OpenSessionError);
            }
        }

        public DBSession GetSession(string key)
        {
            SessionEntry entry;
            lock (Sessions)
            {
                // An unknown key gives null rather than an exception.
                Sessions.TryGetValue(key, out entry);
            }
            return entry == null ? null : entry.DBSession;
        }

        public void Connect(DBSession s)
        {
            SessionEntry entry = GetEntry(s);
            if (entry.Parent != null)
            {
                // A child never takes a connection of its own. It requires its parent chain to be
                // connected and copies the root's DBConnection handle.
                SessionEntry root = RequireConnected(entry.Parent).Root;
                s.DBConnection = root.DBSession.DBConnection;
                s.IsConnected = true;
                return;
            }
            // Connecting a root session that is already connected does nothing.
            if (s.IsConnected)
            {
                return;
            }
            try
            {
                DBConnection handle;
                // An explicit connection string gets a private connection, opened here with a
                // handle marked in use. Otherwise the next free pooled connection of the session's
                // type is taken, which can block or throw when the pool is full.
                if (entry.ConnectionString != null)
                {
                    entry.Connection = CreateConnection(Provider.SessionFactory, entry.ConnectionString);
                    entry.Connection.Open();
                    handle = new DBConnection(Interlocked.Increment(ref _lastConnectionNumber));
                    handle.ConnectionString = entry.ConnectionString;
                    handle.Type = s.Type;
                    handle.InUse = true;
                }
                else
                {
                    entry.Pooled = PoolOf(s.Type).Take();
                    entry.Connection = entry.Pooled.Connection;
                    handle = entry.Pooled.Handle;
                }
                // Each session that takes a pooled connection overwrites these handle details.
                handle.OneTimeUse = s.OneTimeUse;
                handle.CredentialsClassName = s.Credentials == null ? null : s.Credentials.GetType().Name;
                s.DBConnection = handle;
                // The NHibernate session is created once, on the first Connect, and bound to the
                // supplied connection. Later connects reconnect the same session, keeping its
                // loaded objects, to whatever pooled connection was taken this time.
                if (entry.Session == null)
                {
                    ISessionBuilder builder = Provider.SessionFactory.WithOptions().Connection(entry.Connection);
                    if (Provider.InterceptorType != null)
                    {
                        // Each NHibernate session gets a new interceptor instance. The configured
                        // type must implement both IInterceptor and IProviderInterceptor, or a
                        // cast throws and the connect fails with GetConnectionError.
                        IInterceptor interceptor = (IInterceptor)Activator.CreateInstance(Provider.InterceptorType);
                        ((IProviderInterceptor)interceptor).DBSession = entry.DBSession;
                        builder = builder.Interceptor(interceptor);
                    }
                    entry.Session = builder.OpenSession();
                }
                else
                {
                    entry.Session.Reconnect(entry.Connection);
                }
                // IsConnected is already true when OnConnected runs. If the hook throws, the catch
                // below releases the connection, which sets the flag back to false.
                s.IsConnected = true;
                OnConnected(entry);
            }
            catch (Exception e)
            {
                // On failure a connected NHibernate session is detached, and the connection is
                // given back or closed, so a failed connect keeps no connection.
                if (entry.Session != null && entry.Session.IsConnected)
                {
                    entry.Session.Disconnect();
                }
                ReleaseConnection(entry);
                if (e is BaseException)
                {
                    throw;
                }
                throw new DataAccessException(e, DataAccessErrorCode.GetConnectionError);
            }
        }

        public void Disconnect(DBSession s)
        {
            SessionEntry entry = GetEntry(s);
            // A child holds no connection of its own, so disconnecting it does nothing and the
            // parent stays connected.
            if (entry.Parent != null)
            {
                return;
            }
            if (!s.IsConnected)
            {
                return;
            }
            try
            {
                // Disconnect detaches the connection but keeps the session's loaded objects for a
                // later Reconnect in Connect.
                entry.Session.Disconnect();
            }
            catch (Exception e)
            {
                throw new DataAccessException(e, DataAccessErrorCode.ReturnConnectionError);
            }
            GiveBackConnection(entry);
        }

        /// <summary>
        /// Clears what OnConnected set and then gives the connection back, even when clearing
        /// fails.
        /// </summary>
        private void GiveBackConnection(SessionEntry entry)
        {
            try
            {
                OnDisconnecting(entry);
            }
            finally
            {
                ReleaseConnection(entry);
            }
        }

        /// <summary>
        /// Gives the session's connection back to the pool it came from, or closes its own.
        /// </summary>
        private static void ReleaseConnection(SessionEntry entry)
        {
            // A pooled connection goes back open, for reuse; a private one is closed. Both paths
            // clear the fields, so a second call finds both null and only resets the flags.
            if (entry.Pooled != null)
            {
                entry.Pooled.Pool.GiveBack(entry.Pooled);
            }
            else if (entry.Connection != null)
            {
                entry.Connection.Close();
            }
            entry.Pooled = null;
            entry.Connection = null;
            entry.DBSession.IsConnected = false;
            entry.DBSession.DBConnection = null;
        }

        public void CloseSession(DBSession s)
        {
            CloseSession(s, false);
        }

        /// <summary>
        /// Closing the NHibernate session rolls back a transaction still in progress. A child
        /// leaves its parent's session and connection open.
        /// </summary>
        public void CloseSession(DBSession s, bool performFlush)
        {
            SessionEntry entry = GetEntry(s);
            try
            {
                // Only a root session owns an NHibernate session, so nothing is flushed or closed
                // for a child.
                if (entry.Parent == null && entry.Session != null)
                {
                    // Flushing needs a connection, so a disconnected session is not flushed even
                    // when performFlush is true, and its pending changes go with the close.
                    if (performFlush && s.IsConnected)
                    {
                        entry.Session.Flush();
                    }
                    // The NHibernate session is closed before its connection is given back to the
                    // pool.
                    entry.Session.Close();
                    entry.Session = null;
                }
                if (entry.Parent == null && s.IsConnected)
                {
                    GiveBackConnection(entry);
                }
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.CloseSessionError);
            }
            finally
            {
                // This runs even when closing failed, so after CloseSession the DBSession is never
                // found in the registry again.
                lock (Sessions)
                {
                    Sessions.Remove(s.SessionKey);
                }
                lock (Transactions)
                {
                    // The loop iterates over a copy, because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException. Only transactions begun on
                    // this exact DBSession are dropped; a child's transactions stay when its
                    // parent closes.
                    foreach (KeyValuePair<int, TransactionEntry> transaction in new List<KeyValuePair<int, TransactionEntry>>(Transactions))
                    {
                        if (transaction.Value.Owner == entry)
                        {
                            Transactions.Remove(transaction.Key);
                        }
                    }
                }
                // From now on GetEntry rejects this session on IsOpen, before it even looks at the
                // registry.
                s.IsOpen = false;
                s.IsConnected = false;
            }
        }

        public bool IsSessionOpen(DBSession s)
        {
            // A null session or key counts as not open rather than throwing. Otherwise the answer
            // comes from the registry, not from IsOpen.
            if (s == null || s.SessionKey == null)
            {
                return false;
            }
            lock (Sessions)
            {
                return Sessions.ContainsKey(s.SessionKey);
            }
        }

        public void Flush(DBSession s)
        {
            ISession session = GetConnectedSession(s);
            try
            {
                session.Flush();
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.FlushSessionError);
            }
        }

        public bool IsDirty(DBSession s)
        {
            // A disconnected session is still checked while its NHibernate session exists. A
            // session that was never connected is never dirty.
            ISession session = GetEntry(s).Root.Session;
            return session != null && session.IsDirty();
        }

        public bool DoesSessionContain(DBSession s, object o)
        {
            ISession session = GetEntry(s).Root.Session;
            return session != null && session.Contains(o);
        }

        public ObjectState GetSessionState(DBSession s)
        {
            return IsDirty(s) ? ObjectState.Dirty : ObjectState.Clean;
        }

        public IList GetDBSessionPoolStatuses()
        {
            // The default pool's status comes first, then the system pool's.
            return new ArrayList { Provider.DefaultPool.Status, Provider.SystemPool.Status };
        }

        /// <summary>
        /// The registered entry of an open session; a null, closed or unknown session throws.
        /// </summary>
        private static SessionEntry GetEntry(DBSession s)
        {
            if (s == null)
            {
                throw new InvalidSessionException(DataAccessErrorCode.NullSessionError);
            }
            // IsOpen is checked before the registry, so a closed session gets
            // DBSessionWasClosedError rather than InvalidSessionError.
            if (!s.IsOpen)
            {
                throw new InvalidSessionStateException(DataAccessErrorCode.DBSessionWasClosedError);
            }
            SessionEntry entry = null;
            lock (Sessions)
            {
                if (s.SessionKey != null)
                {
                    Sessions.TryGetValue(s.SessionKey, out entry);
                }
            }
            if (entry == null)
            {
                throw new InvalidSessionException(DataAccessErrorCode.InvalidSessionError);
            }
            return entry;
        }

        private static SessionEntry RequireConnected(SessionEntry entry)
        {
            // For a child, the connected flag checked is the child's own, while the session tested
            // is the root's.
            if (!entry.DBSession.IsConnected || entry.Root.Session == null)
            {
                throw new InvalidSessionStateException(DataAccessErrorCode.SessionDisconnectedError);
            }
            return entry;
        }

        /// <summary>
        /// The NHibernate session of a connected session (a child's is its parent's).
        /// </summary>
        private static ISession GetConnectedSession(DBSession s)
        {
            return RequireConnected(GetEntry(s)).Root.Session;
        }

        /// <summary>
        /// Runs a call of the SecurityCredentials form: a one-time session with those credentials
        /// is opened and connected, the call runs in it, and it is flushed and closed.
        /// </summary>
        private T RunInOneTimeSession<T>(SecurityCredentials credentials, Func<DBSession, T> call)
        {
            // Always a connected, one-time session on the default pool, with no parent.
            DBSession s = OpenSession(credentials, true, ConnectionType.Connected, DBConnectionType.Default, null, null);
            try
            {
                T result = call(s);
                // The flush runs only when the call returned normally. After an exception the
                // session is closed unflushed and its pending changes are dropped.
                Flush(s);
                return result;
            }
            finally
            {
                // Passes false because the flush, when wanted, already happened above.
                CloseSession(s, false);
            }
        }

        private void RunInOneTimeSession(SecurityCredentials credentials, Action<DBSession> call)
        {
            RunInOneTimeSession<object>(credentials, delegate(DBSession s) { call(s); return null; });
        }

        /// <summary>
        /// Runs a call of the DBSession form in the NHibernate session of the connected session;
        /// a provider failure becomes the matching DataAccess exception.
        /// </summary>
        private static T RunInSession<T>(DBSession s, Func<ISession, T> call)
        {
            ISession session = GetConnectedSession(s);
            try
            {
                return call(session);
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
        }

        private static void RunInSession(DBSession s, Action<ISession> call)
        {
            RunInSession<object>(s, delegate(ISession session) { call(session); return null; });
        }

        /// <summary>
        /// Turns a provider failure into the matching DataAccess exception: a row-level security
        /// error, a stale object, a missing object, or else a ProviderException with the code.
        /// </summary>
        private static Exception ConvertException(Exception e, ErrorCode code)
        {
            if (e is BaseException)
            {
                // A BaseException is already a DataAccess exception and is returned unchanged.
                return e;
            }
            if (e is ADOException)
            {
                // SecurityExceptionHelper reads SQL Server's error under a wrapped NHibernate
                // exception, or the error numbers in the NHibernate exception's own Data.
                SecurityExceptionType type = SecurityExceptionHelper.Instance().GetExceptionType(new ProviderException(e));
                // The wrapped form is tried first. The raw exception is examined only when the
                // wrapped form shows no security error.
                if (type == SecurityExceptionType.None)
                {
                    type = SecurityExceptionHelper.Instance().GetExceptionType(e);
                }
                // An ADOException that is not a Create, Update or Delete security error falls
                // through to the checks below.
                switch (type)
                {
                    case SecurityExceptionType.Create:
                        return new CreateSecurityException(e, DataAccessErrorCode.CreateSecurityError);
                    case SecurityExceptionType.Update:
                        return new UpdateSecurityException(e, DataAccessErrorCode.UpdateSecurityError);
                    case SecurityExceptionType.Delete:
                        return new DeleteSecurityException(e, DataAccessErrorCode.DeleteSecurityError);
                }
            }
            if (e is StaleStateException)
            {
                // StaleStateException also covers NHibernate's optimistic-lock failures, such as a
                // version mismatch.
                return new StaleObjectException(e, DataAccessErrorCode.StaleObjectError);
            }
            if (e is UnresolvableObjectException)
            {
                return new ObjectNotFoundException(e, DataAccessErrorCode.NoObjectFoundError);
            }
            // The caller's code is used only for this fallback.
            return new ProviderException(e, code);
        }

        /// <summary>
        /// Sets up a connection just taken for a session (security context, auto-log activity).
        /// </summary>
        partial void OnConnected(SessionEntry entry);

        /// <summary>
        /// Clears what OnConnected set, before the connection is given back.
        /// </summary>
        partial void OnDisconnecting(SessionEntry entry);

        #endregion Sessions

        #region Transactions

        public DBTransaction BeginTransaction(DBSession s)
        {
            return BeginTransaction(s, IsolationLevel.Unspecified);
        }

        public DBTransaction BeginTransaction(DBSession s, IsolationLevel isolationLevel)
        {
            // The transaction begins on the root's NHibernate session, so a child starts it on its
            // parent's connection, but the child's entry owns it.
            SessionEntry entry = RequireConnected(GetEntry(s));
            try
            {
                TransactionEntry transaction = new TransactionEntry();
                transaction.Owner = entry;
                transaction.Transaction = entry.Root.Session.BeginTransaction(isolationLevel);
                DBTransaction t = new DBTransaction(Interlocked.Increment(ref _lastTransactionNumber), s);
                lock (Transactions)
                {
                    Transactions.Add(t.TransactionObject, transaction);
                }
                // Becoming CurrentTransaction is what makes Enlist attach this session's later
                // ADO.NET commands to the transaction.
                s.CurrentTransaction = t;
                return t;
            }
            catch (Exception e)
            {
                // Any failure inside the try, a BaseException included, is wrapped as
                // BeginTransactionError.
                throw new InvalidTransactionException(e, DataAccessErrorCode.BeginTransactionError);
            }
        }

        public void CommitTransaction(DBTransaction t)
        {
            ITransaction transaction = GetTransaction(t);
            try
            {
                transaction.Commit();
            }
            catch (Exception e)
            {
                // Security, stale and not-found errors keep their specific type. A failure that
                // would become a plain ProviderException is raised as InvalidTransactionException
                // instead.
                Exception converted = ConvertException(e, DataAccessErrorCode.CommitTransactionError);
                if (converted is ProviderException)
                {
                    throw new InvalidTransactionException(e, DataAccessErrorCode.CommitTransactionError);
                }
                throw converted;
            }
        }

        public void RollbackTransaction(DBTransaction t)
        {
            ITransaction transaction = GetTransaction(t);
            try
            {
                transaction.Rollback();
                // After a rollback the NHibernate session is cleared, since its loaded objects can
                // hold changes the database no longer has. If the session is already closed,
                // GetEntry throws after the rollback has run.
                GetEntry(t.DBSession).Root.Session.Clear();
            }
            catch (Exception e)
            {
                throw new InvalidTransactionException(e, DataAccessErrorCode.RollbackTransactionError);
            }
        }

        public bool IsValidTransaction(DBTransaction t)
        {
            // Unknown, null and finished transactions are all reported invalid, without throwing.
            ITransaction transaction = FindTransaction(t);
            return transaction != null && transaction.IsActive;
        }

        public bool WasTransactionCommitted(DBTransaction t)
        {
            // Unlike IsValidTransaction, these throw InvalidTransactionError for an unknown
            // transaction, including one dropped by CloseSession.
            return GetTransaction(t).WasCommitted;
        }

        public bool WasTransactionRolledBack(DBTransaction t)
        {
            return GetTransaction(t).WasRolledBack;
        }

        private static ITransaction FindTransaction(DBTransaction t)
        {
            TransactionEntry entry = null;
            if (t != null)
            {
                lock (Transactions)
                {
                    Transactions.TryGetValue(t.TransactionObject, out entry);
                }
            }
            return entry == null ? null : entry.Transaction;
        }

        private static ITransaction GetTransaction(DBTransaction t)
        {
            ITransaction transaction = FindTransaction(t);
            if (transaction == null)
            {
                throw new InvalidTransactionException(DataAccessErrorCode.InvalidTransactionError);
            }
            return transaction;
        }

        /// <summary>
        /// Enlists an ADO.NET command in the session's transaction when one is in progress.
        /// </summary>
        private static void Enlist(DBSession s, IDbCommand command)
        {
            // With no current transaction, or one that was already committed or rolled back, the
            // command stays unenlisted. The command must be a DbCommand for the cast.
            ITransaction transaction = FindTransaction(s.CurrentTransaction);
            if (transaction != null && transaction.IsActive)
            {
                transaction.Enlist((DbCommand)command);
            }
        }

        #endregion Transactions

        #region Configuration

        public bool IsProxyInitialized(object o)
        {
            return NHibernateUtil.IsInitialized(o);
        }

        public void EvictFromProviderCache(Type type)
        {
            Provider.SessionFactory.EvictEntity(type.FullName);
        }

        public void EvictFromProviderCache(Type type, object id)
        {
            Provider.SessionFactory.EvictEntity(type.FullName, id);
        }

        public void AddAssembly(string assemblyName)
        {
            // The assembly's mappings are added to the live configuration, and the rebuilt factory
            // makes them available to sessions opened afterwards.
            Provider.Configuration.AddAssembly(assemblyName);
            RebuildSessionFactory();
        }

        public void SetConfigProperty(string propertyName, string propertyValue)
        {
            // Every property change rebuilds the whole session factory, so setting several
            // properties means as many rebuilds.
            Provider.Configuration.SetProperty(propertyName, propertyValue);
            RebuildSessionFactory();
        }

        public string GetConfigProperty(string propertyName)
        {
            return Provider.Configuration.GetProperty(propertyName);
        }

        /// <summary>
        /// The mapping of a class (by its full or entity name), or null when it is not mapped.
        /// </summary>
        public MappedClass GetMappedClass(string className)
        {
            // GetClassMapping gives null for an unmapped name, which makes this method return null
            // instead of throwing.
            PersistentClass persistentClass = Provider.Configuration.GetClassMapping(className);
            if (persistentClass == null)
            {
                return null;
            }
            MappedClass mappedClass = new MappedClass();
            mappedClass.ClassName = persistentClass.MappedClass.FullName;
            mappedClass.TableName = persistentClass.Table.Name;
            mappedClass.SchemaName = persistentClass.Table.Schema;
            if (persistentClass.IdentifierProperty != null)
            {
                mappedClass.IdentifierProperty = ToMappedProperty(persistentClass.IdentifierProperty);
            }
            // The property closure includes properties inherited from mapped superclasses but not
            // the identifier, which is handled above.
            foreach (Property property in persistentClass.PropertyClosureIterator)
            {
                mappedClass.AddMappedProperty(ToMappedProperty(property));
            }
            return mappedClass;
        }

        private static MappedProperty ToMappedProperty(Property property)
        {
            MappedProperty mappedProperty = new MappedProperty();
            mappedProperty.Name = property.Name;
            mappedProperty.Type = property.Type.Name;
            mappedProperty.IsNullable = property.IsNullable;
            mappedProperty.IsInsertable = property.IsInsertable;
            mappedProperty.IsUpdatable = property.IsUpdateable;
            // Formulas are selectables but not columns, so they are skipped. A property on several
            // columns lists them all and takes its Length from the first column that defines one.
            foreach (ISelectable selectable in property.ColumnIterator)
            {
                Column column = selectable as Column;
                if (column != null)
                {
                    mappedProperty.AddColumn(column.Name);
                    if (mappedProperty.Length == null && column.IsLengthDefined())
                    {
                        mappedProperty.Length = column.Length;
                    }
                }
            }
            return mappedProperty;
        }

        #endregion Configuration

        #region ADO.NET

        /// <summary>
        /// A new, unopened connection of the configured driver on the given connection string.
        /// </summary>
        public IDbConnection GetConnection(string connectionString)
        {
            try
            {
                return CreateConnection(Provider.SessionFactory, connectionString);
            }
            catch (Exception e)
            {
                throw new DataAccessException(e, DataAccessErrorCode.GetConnectionError);
            }
        }

        /// <summary>
        /// The open connection that a connected session runs on.
        /// </summary>
        public IDbConnection GetConnection(DBSession s)
        {
            // The connection belongs to the root session and is given back or closed when that
            // session disconnects.
            return RequireConnected(GetEntry(s)).Root.Connection;
        }

        public IDataAdapter GetDataAdapter(IDbConnection connection, string sql)
        {
            // GetFactory finds the provider factory from the connection's type. Only the select
            // command is set, and it is not enlisted, so the adapter can fill but has no insert,
            // update or delete commands.
            DbDataAdapter adapter = DbProviderFactories.GetFactory((DbConnection)connection).CreateDataAdapter();
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            adapter.SelectCommand = (DbCommand)command;
            return adapter;
        }

        #endregion ADO.NET
    }
}
