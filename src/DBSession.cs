using System;
using System.Xml.Serialization;
using System.Data;
using BrariVan.Core.Credential;
using BrariVan.Utility.Common.Logging;
using System.Collections;
using System.Collections.Generic;
using BrariVan.Utility.Common;
using System.Reflection;
using System.Timers;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Represents database session.
    /// </summary>
    [Serializable, XmlType(Namespace = "http://tempuri.org/")]
    public class DBSession : IDisposable
    {
        bool _isChild = false;
        DBSession _parent = null;
        string _sessionKey = null;
        bool _inUse = false;
        bool _oneTimeUse = false;

        DBConnectionType _type = DBConnectionType.Default;

        DBConnection _dbConnection = null;
        int _connectionNestingLevel = 0;
        long _timeoutInterval = 0;
        [NonSerialized]
        Timer _timer = null;
        bool _isConnected = false;
        bool _isOpen = false;
        SecurityCredentials _credentials = null;
        DBTransaction _currentTransaction = null;
        List<DBSession> _childSessions = new List<DBSession>();
        bool _useProviderCachingForQueries = false;
        int _nonProviderCommandTimeout = 0;

        static GeneralConfiguration _generalConfiguration = null;

        private int _activityId;

        private int _activityTransactionId;

        private string _autoLogPrincipalName;

        private bool _forceSetCredentials;
        
        private object _delegatedDataAccessMethodsLock = new object();

        /// <summary>
        /// Basic constructor.
        /// </summary>
        public DBSession() { }

        /// <summary>
        /// Basic constructor with a key to identify the session.
        /// </summary>
        /// <param name="sessionKey">Key to identify the session at a later time.</param>
        public DBSession( string sessionKey )
        {
            this._sessionKey = sessionKey;
        }

        /// <summary>
        /// Basic constructor with a key to identify the session and a 
        /// DBSession to act as the parent session.  
        /// </summary>
        /// <param name="parent">Parent DBSession</param>
        /// <param name="sessionKey">Key to identify the session at a later time.</param>
        public DBSession( DBSession parent, string sessionKey )
        {
            this._sessionKey = sessionKey;

            if (parent != null)
            {
                this.InUse = parent.InUse;
                this.Type = parent.Type;
                this.IsOpen = parent.IsOpen;
                this.DBConnection = parent.DBConnection;
                this.OneTimeUse = parent.OneTimeUse;
                this.TimeoutInterval = parent.TimeoutInterval;
                this.Credentials = parent.Credentials;
                this.IsConnected = parent.IsConnected;
            }
        }

        /// <summary>
        /// The configuration is cached in a static field, so every session shares the first value
        /// read. The null check is not locked, so two threads may both load it; the last write
        /// wins.
        /// </summary>
        public GeneralConfiguration GeneralConfigurationInfo { get { if (_generalConfiguration == null) _generalConfiguration = DataAccess.ConfigurationManager.General; return _generalConfiguration; } }

        public List<DBSession> ChildSessions { get { return _childSessions; } }

        public DBSession Parent { get { return _parent; } }

        public bool IsChild { get { return _isChild; } }

        /// <summary>
        /// Obtains session key.
        /// </summary>
        public string SessionKey 
        { 
            get { return _sessionKey; } 
            set { _sessionKey = value; }
        }

        /// <summary>
        /// Obtains usage state of session.
        /// </summary>
        public bool InUse
        {
            get { return _inUse; }
            set { _inUse = value; }
        }

        /// <summary>
        /// Obtains DBConnection of session.
        /// </summary>
        public DBConnection DBConnection
        {
            get { return _dbConnection; }
            set { _dbConnection = value; }
        }

        /// <summary>
        /// Obtains one-time session usage.
        /// </summary>
        public bool OneTimeUse
        {
            get { return _oneTimeUse; }
            set { _oneTimeUse = value; }
        }

        /// <summary>
        /// Obtains session transaction type.
        /// </summary>
        public DBConnectionType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        public SecurityCredentials Credentials
        {
            get { return _credentials; }
            set { _credentials = value; }
        }

        public DBTransaction CurrentTransaction
        {
            get { return _currentTransaction; }
            set { _currentTransaction = value; }
        }

        /// <summary>
        /// Obtains none session usage in milliseconds.
        /// </summary>
        public long TimeoutInterval
        {
            get { return _timeoutInterval; }
            set { _timeoutInterval = value; }
        }

        public bool UseProviderCachingForQueries
        {
            get { return _useProviderCachingForQueries; }
            set { _useProviderCachingForQueries = value; }
        }

        /// <summary>
        /// This is passed to NHibernate a non-provider specific way of 
        /// indicating a command timeout value.
        /// Typically for SQL Server and Oracle, the provider has a property for this
        /// but Sybase does not likely due to its history with ODBC.
        /// </summary>
        public int NonProviderCommandTimeout
        {
            get
            {
                return this._nonProviderCommandTimeout;
            }
            set
            {
                // Values below the configured default are raised to that default, so this property
                // can never go under it. For example, with a default of 30, setting 10 stores 30
                // and setting 60 stores 60.
                if (value < this.GeneralConfigurationInfo.DefaultCommandTimeout)
                {
                    this._nonProviderCommandTimeout = this.GeneralConfigurationInfo.DefaultCommandTimeout;
                }
                else
                {
                    this._nonProviderCommandTimeout = value;
                }
            }
        }

        public int ActivityId
        {
            get { return this._activityId; }
            set { this._activityId = value; }
        }

        public int ActivityTransactionId
        {
            get { return this._activityTransactionId; }
            set { this._activityTransactionId = value; }
        }

        public string AutoLogPrincipalName
        {
            get { return this._autoLogPrincipalName; }
            set { this._autoLogPrincipalName = value; }
        }

        public bool ForceSetCredentials
        {
            get { return this._forceSetCredentials; }
            set { this._forceSetCredentials = value; }
        }

        /// <summary>
        /// Get newly opened connection.
        /// </summary>
        /// <param name="credentials">User credentials.</param>
        /// <returns>New DBSession.</returns>
        public static DBSession OpenNew( SecurityCredentials credentials )
        {
            return OpenNew( credentials, ConnectionType.Disconnected );
        }

        /// <summary>
        /// Get newly opened connection of a specified connection type.
        /// </summary>
        /// <param name="credentials">User credentials.</param>
        /// <param name="connectionType">Desired connection of this newly opened connection.</param>
        /// <returns>A new DBSession.</returns>
        public static DBSession OpenNew( SecurityCredentials credentials, ConnectionType connectionType )
        {
            DBSession session = null;

            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                session = dataAccess.OpenSession(credentials,false,connectionType, null );
            }

            return session;
        }

        public static void EvictFromProviderCache(Type type)
        {
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.EvictFromProviderCache(type);
            }
        }

        public static void EvictFromProviderCache(Type type, Object id)
        {
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.EvictFromProviderCache(type, id);
            }
        }

        /// <summary>
        /// A child session shares the parent's credentials, activity logging settings and current
        /// transaction. Connect, Disconnect and SaveChanges on a child leave the connection state
        /// to the parent.
        /// </summary>
        public DBSession OpenChild()
        {
            DBSession childSession = null;

            // A child can only be opened from a session that is both open and connected, because
            // it is opened as Connected against the parent's live state.
            if (!this.IsOpen || !this.IsConnected)
            {
                throw new DataAccessException(DataAccessErrorCode.OpenChildDBSessionError);
            }

            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                childSession = dataAccess.OpenSession(this.Credentials, false, ConnectionType.Connected, this);
                childSession._activityId = this._activityId;
                childSession._activityTransactionId = this._activityTransactionId;
                childSession._autoLogPrincipalName = this._autoLogPrincipalName;
                childSession._isChild = true;
                childSession._useProviderCachingForQueries = this._useProviderCachingForQueries;
                // The child gets the same transaction object as the parent, so a commit or
                // rollback through either one affects work done on both.
                childSession._currentTransaction = this._currentTransaction;
                childSession._parent = this;
                dataAccess.Connect(childSession);
                // The child is recorded on the parent so that Close on the parent also closes it.
                this._childSessions.Add(childSession);
            }

            return childSession;
        }

        /// <summary>
        /// Save any changes to database
        /// </summary>
        public void SaveChanges()
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                // The connected state is captured first so the session ends up the way the caller
                // left it. A session that was disconnected on entry is connected only for this
                // flush.
                bool sessionWasConnected = this.IsConnected;
                try
                {
                    if (!sessionWasConnected)
                    {
                        this.Connect();
                    }
                    dataAccess.Flush(this);
                }
                finally
                {
                    // A child is never disconnected here, because its connection belongs to the
                    // parent.
                    if (!sessionWasConnected && !this._isChild)   //only disconnect if we're not a child
                    {
                        this.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Refresh database object
        /// </summary>
        public void Refresh(object o)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                bool sessionWasConnected = IsConnected;

                try
                {
                    if (!sessionWasConnected)
                    {
                        Connect();
                    }

                    dataAccess.RefreshObject(this, o);

                    // After the refresh, every non-public instance field whose type implements the
                    // interface named by DataAccessConstants.BOMCollectionType is set to null. This
                    // drops cached collections on the object.
                    FieldInfo[] fields = o.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

                    foreach (FieldInfo fi in fields)
                    {
                        Type bomCollectionType = fi.FieldType.GetInterface(DataAccessConstants.BOMCollectionType);

                        if (bomCollectionType != null)
                        {
                            fi.SetValue(o, null);
                        }
                    }
                }
                finally
                {
                    // As in SaveChanges, a session that was disconnected on entry is disconnected
                    // again, also when the refresh throws.
                    if (!sessionWasConnected)
                    {
                        Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Determines if any objects have changed and thus need to be saved to the database.
        /// </summary>
        /// <returns></returns>
        public bool IsDirty()
        {
            bool wasDirty = false;
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                wasDirty = dataAccess.IsDirty(this);
            }
            return wasDirty;
        }

        public bool Contains(object o)
        {
            bool contained = false;
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                contained = dataAccess.DoesSessionContain(this, o);
            }

            return contained;

        }

        public object Merge(object o)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                return dataAccess.Merge(this, o);
            }
        }

        public void Attach(object o)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.Attach(this, o);
            }
        }

        public void Attach(IEnumerable objects)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.Attach(this, objects);
            }
        }

        public void Detach(object o)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.Detach(this, o);
            }
        }

        public void Detach(IEnumerable objects)
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.Detach(this, objects);
            }
        }

        public void Clear()
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.Clear(this);
            }
        }

        /// <summary>
        /// Re-connect database.
        /// </summary>
        public DBSession Connect()
        {
            // Connecting a child does nothing and does not count a nesting level, since the child
            // uses the parent's connection.
            if (IsChild)
            {
                return this;
            }

            lock (_delegatedDataAccessMethodsLock)
            {
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    dataAccess.Connect(this);
                    // Each Connect adds one nesting level. Disconnect releases the real connection
                    // only when the count returns to zero, so calls must be paired. For example,
                    // two Connects followed by one Disconnect leave the connection open.
                    _connectionNestingLevel++;
                }

                return this;
            }
        }

        public DBSession Connect(int activityId)
        {
            return Connect(activityId, 0, null);
        }

        public DBSession Connect(int activityId, int activityTransactionId)
        {
            return Connect(activityId, activityTransactionId, null);
        }

        public DBSession Connect(int activityId, int activityTransactionId, string autoLogPrincipalName)
        {
            if (IsChild)
            {
                return this;
            }
            // The activity values are recorded before connecting, so they are already set when
            // Connect runs.
            BeginAutoLogActivity(activityId, activityTransactionId, autoLogPrincipalName);
            return Connect();
        }

        public ObjectState GetSessionState()
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                return dataAccess.GetSessionState(this);
            }
        }

        public void BeginAutoLogActivity(int activityId)
        {
            BeginAutoLogActivity(activityId, 0);
        }

        public void BeginAutoLogActivity(int activityId, string autoLogPrincipalName)
        {
            BeginAutoLogActivity(activityId, 0, autoLogPrincipalName);
        }

        public void BeginAutoLogActivity(int activityId, int activityTransactionId)
        {
            BeginAutoLogActivity(activityId, activityTransactionId, null);
        }

        /// <summary>
        /// The session fields are assigned before the lock is taken, so they change even if the
        /// data-access call then throws.
        /// </summary>
        public void BeginAutoLogActivity(int activityId, int activityTransactionId, string autoLogPrincipalName)
        {
            ActivityId = activityId;
            ActivityTransactionId = activityTransactionId;
            AutoLogPrincipalName = autoLogPrincipalName;
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                dataAccess.BeginAutoLogActivity(this);
            }
        }

        public void EndAutoLogActivity()
        {
            lock (_delegatedDataAccessMethodsLock)
            {
                try
                {
                    using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                    {
                        dataAccess.EndAutoLogActivity(this);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Could not end auto log activity for session.");
                }
                finally
                {
                    // The activity values on the session and on its connection are always reset,
                    // even when ending the activity failed and only logged the error.
                    ClearAutoLogActivity();
                }
            }
        }

        private void ClearAutoLogActivity()
        {
            ActivityId = 0;
            ActivityTransactionId = 0;
            AutoLogPrincipalName = null;

            if (DBConnection != null)
            {
                DBConnection.ActivityId = 0;
                DBConnection.ActivityTransactionId = 0;
            }
        }

        /// <summary>
        /// Remove connection.
        /// </summary>
        public void Disconnect()
        {
            // Child sessions and one-time-use sessions ignore Disconnect, and their nesting count
            // is left unchanged.
            if (_isChild || this.OneTimeUse)
            {
                return;
            }
            
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                // The count is kept from going below zero, so an extra Disconnect still asks the
                // data layer to disconnect without making the count negative.
                if (_connectionNestingLevel > 0)
                {
                    _connectionNestingLevel--;
                }

                if (_connectionNestingLevel == 0)
                {
                    dataAccess.Disconnect(this);
                }
            }
        }

        /// <summary>
        /// Open db connection.
        /// </summary>
        /// <returns></returns>
        public IDbConnection GetDatabaseConnection()
        {
            lock (_delegatedDataAccessMethodsLock)
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                return dataAccess.GetConnection(this);
            }
        }

        /// <summary>
        /// Begin session transaction.
        /// </summary>
        public void BeginTransaction()
        {
            lock (_delegatedDataAccessMethodsLock)
            {
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    dataAccess.BeginTransaction(this);
                }
            }
        }

        /// <summary>
        /// Commits hibernate transaction.
        /// </summary>
        public void CommitTransaction()
        {
            lock (_delegatedDataAccessMethodsLock)
            {
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    dataAccess.CommitTransaction(CurrentTransaction);
                }
            }
        }

        /// <summary>
        /// Rollback current hibernate transaction
        /// </summary>
        public void RollbackTransaction()
        {
            lock (_delegatedDataAccessMethodsLock)
            {
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {
                    dataAccess.RollbackTransaction(CurrentTransaction);
                }
            }
        }

        /// <summary>
        /// Closes current hibernate session.
        /// </summary>
        public void Close()
        {
            try
            {
                StopExpirationTimer();
                lock (_delegatedDataAccessMethodsLock)
                using (DataAccess dataAccess = DataAccessFactory.GetInstance())
                {

                    //Close all child sessions
                    foreach (DBSession childSession in _childSessions)
                    {
                        // Children are closed before the parent's session, so their close runs
                        // while the parent is still open. The child list is not cleared
                        // afterwards.
                        childSession.Close();
                    }

                    dataAccess.CloseSession(this, false);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Could not close DBSession");
            }
        }

        #region Expiration

        /// <summary>
        /// Encapsulates expiration event handler.
        /// </summary>
        /// <param name="dbSession">DBSession for this event.</param>
        /// <param name="expirationArgs">Parameters passed with expiration event.</param>
        public delegate void ExpirationEventHandler(object dbSession, DBSessionExpirationEventArgs expirationArgs);

        /// <summary>
        /// Expiration event for DBSession.
        /// </summary>
        public event ExpirationEventHandler ExpirationEvent;

        /// <summary>
        /// Internal method for handling expire events.
        /// </summary>
        /// <param name="dbSession">DBSession sending this event.</param>
        /// <param name="expirationArgs">Parameters for this expiration event.</param>
        protected void OnExpiration( object dbSession, DBSessionExpirationEventArgs expirationArgs )
        {
            ExpirationEventHandler expirationEvent = this.ExpirationEvent;
            if ( expirationEvent != null )
                expirationEvent( this, expirationArgs );
        }

        /// <summary>
        /// Indicate that session is in use.  This method also turns off
        /// the expiration timer for the session.
        /// </summary>
        public void MarkAsInUse()
        {
            this.InUse = true;

            // Stopping the timer has no effect when TimeoutInterval is zero or less, because then
            // no timer is ever created.
            this.StopExpirationTimer();
        }

        /// <summary>
        /// Indicate that session is not in use and turns on timer to measure
        /// the time this session is not being used.
        /// </summary>
        public void MarkAsNotInUse()
        {
            // Any existing timer is disposed and replaced with a new one, so the idle period
            // restarts from this call.
            this.StartExpirationTimer();

            this.InUse = false;
        }

        /// <summary>
        /// Starts an expiration timer that determines how long the session has
        /// not been used.
        /// </summary>
        public void StartExpirationTimer()
        {
            // A timeout of zero or less turns expiry off. The value is in milliseconds and is
            // passed directly to Timer.Interval.
            if ( this._timeoutInterval > 0 )
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                }

                _timer = new Timer();
                // The timer uses AutoReset's default, so Elapsed keeps firing every interval until
                // the timer is stopped. The handler runs on a thread-pool thread.
                _timer.Elapsed += new ElapsedEventHandler(this.TimerEvent);

                _timer.Interval = _timeoutInterval;
                _timer.Start();
            }
        }

        /// <summary>
        /// Stops the expiration timer for the session.
        /// </summary>
        public void StopExpirationTimer()
        {
            // Only stop the timer if one exists.
            if ( this._timeoutInterval > 0 )
            {
                if (_timer != null)
                {
                    _timer.Stop();
                }
            }
        }

        /// <summary>
        /// Internal method for timer event for session expiration.
        /// </summary>
        /// <param name="PassedObject">Session key that will expire.</param>
        /// <param name="TimerArgs">Parameters passed in from timer for event.</param>
        private void TimerEvent( object PassedObject, EventArgs TimerArgs )
        {
            DBSessionExpirationEventArgs expirationArgs = new DBSessionExpirationEventArgs( this.SessionKey );
            this.OnExpiration( this, expirationArgs );
        }

        #endregion

        /// <summary>
        /// Obtains hash code identifying an instantiated DBSession.
        /// </summary>
        /// <returns>A calculated hash code specific to a DBSession.</returns>
        public override int GetHashCode()
        {
            // The hash includes the object's identity hash and its settings, but not InUse, so it
            // stays the same while the session is taken and released. A null SessionKey counts as 0.
            return base.GetHashCode() + (this.SessionKey == null ? 0 : this.SessionKey.GetHashCode())
                + this.OneTimeUse.GetHashCode() + this.Type.GetHashCode() + this.TimeoutInterval.GetHashCode();
        }

        /// <summary>
        /// Obtains a string representation of a DBSession instance with
        /// the most common attributes.
        /// </summary>
        /// <returns>String format of DBSession.</returns>
        public override string ToString()
        {
            return "DBSession: " + this.GetHashCode() + ":" + this.SessionKey + ":InUse=" + this.InUse + ":DBConnection=" + this.DBConnection + ":Type:" + this.Type;
        }

        /// <summary>
        /// Dispose only disconnects and drops the parent link; it does not close the session. For a
        /// child or one-time-use session the disconnect does nothing.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            _parent = null;
        }
    }
}
