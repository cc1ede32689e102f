/*
 * Event data that carries only the key of the session that expired.
 */
namespace BrariVan.Core.DataAccess
{
    using System;

    public class DBSessionExpirationEventArgs : EventArgs
    {
        public readonly string SessionKey;

        public DBSessionExpirationEventArgs(string sessionKey)
        {
            this.SessionKey = sessionKey;
        }
    }
}
