/*
 * Immutable record of one database session pool's settings: name, connection string, connection
 * timeout interval, pool capacity and block mode, all kept as unparsed strings.
 * GeneralConfiguration builds one for the default pool and one for the system pool. It fills in
 * "-1", "10" and the blocking constant when the timeout, capacity or block mode attribute is
 * absent.
 */
#region Using Statements
using BrariVan.Core.Configuration;
#endregion

namespace BrariVan.Core.DataAccess
{
    public class DBSessionPoolConfiguration
    {
        #region fields

        private string _name;
        private string _connectionString;
        private string _connectionTimeoutInterval;
        private string _connectionPoolCapacity;
        private string _blockMode;

        #endregion

        #region properties

        public string Name
        {
            get { return _name; }
        }
        
        public string ConnectionString
        {
            get { return _connectionString; }
        }

        public string ConnectionTimeoutInterval
        {
            get { return _connectionTimeoutInterval; }
        }

        public string ConnectionPoolCapacity
        {
            get { return _connectionPoolCapacity; }
        }

        public string BlockMode
        {
            get { return _blockMode; }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Values are stored as given; nothing is parsed or checked here.
        /// </summary>
        public DBSessionPoolConfiguration(string name, string connectionString, string connectionTimeoutInterval, string connectionPoolCapacity, string blockMode)
        {
            _name = name;
            _connectionString = connectionString;
            _connectionTimeoutInterval = connectionTimeoutInterval;
            _connectionPoolCapacity = connectionPoolCapacity;
            _blockMode = blockMode;
        }
        #endregion
    }
}
