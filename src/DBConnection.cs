/*
 * Tracks one pooled connection entry: its integer handle, connection string, type, in-use flag and
 * an optional expiry timer. MarkAsNotInUse starts a repeating System.Timers.Timer, and each tick
 * raises ExpirationEvent with the handle, through TimerEvent and OnExpiration. MarkAsInUse stops
 * and disposes that timer, so the timer runs only while the entry sits idle. A TimeoutInterval of
 * zero or less turns all timer handling off. Subscribers are kept in one delegate field that the
 * event accessors update without a lock.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Timers;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://tempuri.org/"), Serializable]
    public class DBConnection
    {
        private string _credentialsClassName;
        private int _connection;
        private string _connectionString;
        private bool _inUse;
        private ConnectionExpirationEventHandler _expirationEvent;
        private bool _oneTimeUse;
        private static readonly string ClientCredentialsClassName = "ClientCredentials";
        /// <summary>
        /// Used as the timer interval, which System.Timers.Timer reads in milliseconds, so 30000
        /// fires every 30 seconds.
        /// </summary>
        private long _timeoutInterval;
        /// <summary>
        /// Null until the first StartExpirationTimer call, and set back to null by
        /// StopExpirationTimer.
        /// </summary>
        private Timer _timer;
        private int _activityId;
        private int _activityTransactionId;
        private DBConnectionType _type;

        public event ConnectionExpirationEventHandler ExpirationEvent
        {
            add
            {
                ConnectionExpirationEventHandler previousHandler;
                ConnectionExpirationEventHandler expirationEvent = this._expirationEvent;
                // Compare-and-swap loop: the combined delegate is stored only if the field still
                // holds the value it was built from; otherwise another thread changed it, and the
                // loop rebuilds from the new value.
                do
                {
                    previousHandler = expirationEvent;
                    ConnectionExpirationEventHandler combinedHandler = (ConnectionExpirationEventHandler) Delegate.Combine(previousHandler, value);
                    expirationEvent = System.Threading.Interlocked.CompareExchange<ConnectionExpirationEventHandler>(ref this._expirationEvent, combinedHandler, previousHandler);
                }
                while (expirationEvent != previousHandler);
            }
            remove
            {
                ConnectionExpirationEventHandler previousHandler;
                ConnectionExpirationEventHandler expirationEvent = this._expirationEvent;
                // Same retry loop as add. Removing a handler that is not subscribed leaves the
                // delegate unchanged, and the first compare-exchange succeeds.
                do
                {
                    previousHandler = expirationEvent;
                    ConnectionExpirationEventHandler remainingHandler = (ConnectionExpirationEventHandler) Delegate.Remove(previousHandler, value);
                    expirationEvent = System.Threading.Interlocked.CompareExchange<ConnectionExpirationEventHandler>(ref this._expirationEvent, remainingHandler, previousHandler);
                }
                while (expirationEvent != previousHandler);
            }
        }

        public DBConnection()
        {
        }

        public DBConnection(int connection)
        {
            this._connection = connection;
        }

        public void MarkAsInUse()
        {
            this.InUse = true;
            this.StopExpirationTimer();
        }

        /// <summary>
        /// The timer is started before the flag is cleared, so for a moment a tick can fire while
        /// InUse still reads true.
        /// </summary>
        public void MarkAsNotInUse()
        {
            this.StartExpirationTimer();
            this.InUse = false;
        }

        protected void OnExpiration(object dbConnection, DBConnectionExpirationEventArgs expirationArgs)
        {
            // The field is read once, so a handler removed on another thread after the check
            // still leaves one to call.
            ConnectionExpirationEventHandler expirationEvent = this._expirationEvent;
            if (expirationEvent != null)
            {
                // The sender passed on is always this instance, not the dbConnection argument.
                expirationEvent(this, expirationArgs);
            }
        }

        public void StartExpirationTimer()
        {
            // With an interval of zero or less, this method does nothing and no expiration is ever
            // raised.
            if (this._timeoutInterval > 0L)
            {
                if (this._timer == null)
                {
                    this._timer = new Timer();
                    // AutoReset makes the tick repeat every interval until StopExpirationTimer
                    // runs, rather than firing once.
                    this._timer.AutoReset = true;
                    this._timer.Interval = (double) this._timeoutInterval;
                    this._timer.Elapsed += new ElapsedEventHandler(this.TimerEvent);
                }
                else
                {
                    // Stopping and then starting an existing timer restarts the full interval, so
                    // each release gives the entry a new countdown.
                    this._timer.Stop();
                }
                this._timer.Start();
            }
        }

        public void StopExpirationTimer()
        {
            // Dispose is called as well as Stop, so the field is cleared and the next
            // StartExpirationTimer builds a new timer.
            if ((this._timeoutInterval > 0L) && (this._timer != null))
            {
                this._timer.Stop();
                this._timer.Dispose();
                this._timer = null;
            }
        }

        /// <summary>
        /// This includes base.GetHashCode, which is per instance, so two entries with equal fields
        /// still hash differently. InUse is not part of the hash, so the hash stays the same when
        /// the entry is taken or released.
        /// </summary>
        public override int GetHashCode()
        {
            return ((base.GetHashCode() + this.Connection.GetHashCode()) + this.Type.GetHashCode()) + this.TimeoutInterval.GetHashCode();
        }

        public override string ToString()
        {
            // Gives text such as "DBConnection: <hash>:7:InUse=False:Type:<type>" for handle 7.
            return "DBConnection: " + this.GetHashCode().ToString() + ":" + this.Connection.ToString() + ":InUse=" + this.InUse.ToString() + ":Type:" + this.Type.ToString();
        }

        /// <summary>
        /// Without a SynchronizingObject, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so handlers run off the caller's thread.
        /// </summary>
        private void TimerEvent(object PassedObject, EventArgs TimerArgs)
        {
            DBConnectionExpirationEventArgs expirationArgs = new DBConnectionExpirationEventArgs(this.Connection);
            this.OnExpiration(this, expirationArgs);
        }

        public bool OneTimeUse
        {
            get
            {
                return this._oneTimeUse;
            }
            set
            {
                this._oneTimeUse = value;
            }
        }

        public string ConnectionString
        {
            get
            {
                return this._connectionString;
            }
            set
            {
                this._connectionString = value;
            }
        }

        public int Connection
        {
            get
            {
                return this._connection;
            }
            set
            {
                this._connection = value;
            }
        }

        public bool InUse
        {
            get
            {
                return this._inUse;
            }
            set
            {
                this._inUse = value;
            }
        }

        public DBConnectionType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        public long TimeoutInterval
        {
            get
            {
                return this._timeoutInterval;
            }
            set
            {
                this._timeoutInterval = value;
            }
        }

        public string CredentialsClassName
        {
            get
            {
                return this._credentialsClassName;
            }
            set
            {
                this._credentialsClassName = value;
            }
        }

        public bool IsClientCredentialsConnection
        {
            get
            {
                // The match is ordinal and case-sensitive, and a null class name gives false.
                return ClientCredentialsClassName.Equals(this._credentialsClassName);
            }
        }

        public int ActivityId
        {
            get
            {
                return this._activityId;
            }
            set
            {
                this._activityId = value;
            }
        }

        public int ActivityTransactionId
        {
            get
            {
                return this._activityTransactionId;
            }
            set
            {
                this._activityTransactionId = value;
            }
        }

        /// <summary>
        /// Handlers receive the DBConnection as sender and the expiring handle in the arguments.
        /// </summary>
        public delegate void ConnectionExpirationEventHandler(object connection, DBConnectionExpirationEventArgs expirationArgs);
    }
}
