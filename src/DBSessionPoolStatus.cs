/*
 * Holds a read-only snapshot of one connection type's session count and unused session count, for
 * reporting. The constructor stores its values as given, with no check that the unused count is at
 * most the total.
 */
namespace BrariVan.Core.DataAccess
{
    using System;

    public class DBSessionPoolStatus
    {
        private DBConnectionType _type;
        private int _numberOfDBSessions;
        private int _numberOfUnusedDBSessions;

        public DBSessionPoolStatus(DBConnectionType type, int numDBSessions, int numUnusedDBSessions)
        {
            this._type = type;
            this._numberOfDBSessions = numDBSessions;
            this._numberOfUnusedDBSessions = numUnusedDBSessions;
        }

        public override string ToString()
        {
            // For 5 sessions with 2 unused, this gives "DBSessionPoolStatus:
            // Type:<type>:NumDBSessions:5:NumUnusedDBSessions:2".
            return "DBSessionPoolStatus: Type:" + this.Type.ToString() + ":NumDBSessions:" + this._numberOfDBSessions.ToString() + ":NumUnusedDBSessions:" + this._numberOfUnusedDBSessions.ToString();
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

        public int NumberOfDBSessions
        {
            get
            {
                return this._numberOfDBSessions;
            }
            set
            {
                this._numberOfDBSessions = value;
            }
        }

        public int NumberOfUnusedDBSessions
        {
            get
            {
                return this._numberOfUnusedDBSessions;
            }
            set
            {
                this._numberOfUnusedDBSessions = value;
            }
        }
    }
}
