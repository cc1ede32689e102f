using System;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Event arg holding the id of a database connection
    /// </summary>
    public class DBConnectionExpirationEventArgs : EventArgs
    {
        /// <summary>
        /// The connection id
        /// </summary>
        public readonly int ConnectionId;

        /// <summary>
        /// Constructor requiring the connection id
        /// </summary>
        /// <param name="connectionId">The connection id</param>
        public DBConnectionExpirationEventArgs(int connectionId)
        {
            // Any int is accepted; no range check is made.
            ConnectionId = connectionId;
        }
    }
}
