/*
 * Holds the database connections read from the component's DatabaseConnections configuration
 * section and turns each one into a SQL Server connection string.
 * ConnectionInformationConfiguration loads the section when it is constructed. It creates one
 * ConnectionInformation per parameter, with server, database, user and a decrypted password, and
 * keys the entries by parameter name in a ConnectionInformationDictionary. Each entry builds its
 * connection string on first read and uses the NHibernate configuration to reject any dialect that
 * is not SQL Server. Setting a non-empty dictionary through Connections marks the section as
 * changed, and SaveChangesCore then writes every entry back with its password re-encrypted.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using BrariVan.Core.Configuration;
using BrariVan.Core.Configuration.XML;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Encryption;
#endregion

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// One named connection: the four connection values are plain settable properties, and the
    /// connection string is derived from them once and then cached.
    /// </summary>
    public sealed class ConnectionInformation
    {
        #region Fields

        /// <summary>
        /// This entry's key in the dictionary and the parameter name it is written back under on
        /// save.
        /// </summary>
        private string _name = null;        

        private string _server = null;
        private string _database = null;
        private string _user = null;
        private string _password = null;
        /// <summary>
        /// Null until the first read of ConnectionString or ToString; after that it is never
        /// rebuilt, so later changes to Server, User, Password or Database do not reach it.
        /// </summary>
        private string _connectionString = null;

        /// <summary>
        /// Filled in the order Server, User, Password, Database; with "db1", "app", "pw", "Main" it
        /// gives "Server=db1;User ID=app;Password=pw;Initial Catalog=Main;".
        /// </summary>
        private string SQLServerConnectionStringTemplate = "Server={0};User ID={1};Password={2};Initial Catalog={3};";

        /// <summary>
        /// Decides the dialect check in BuildConnectionString; the loader passes one instance to
        /// every entry it creates.
        /// </summary>
        NHibernateConfiguration _nhibernateConfiguration = null;
        #endregion

        #region Constructors

        /// <summary>
        /// empty constructor
        /// </summary>
        public ConnectionInformation()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="nhibernateConfiguration">the NH configuration</param>
        public ConnectionInformation(NHibernateConfiguration nhibernateConfiguration)
        {
            _nhibernateConfiguration = nhibernateConfiguration;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }        

        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public string Database
        {
            get { return _database; }
            set { _database = value; }
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Built on the first access; each later read returns the cached string.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (_connectionString == null)
                {
                    BuildConnectionString();
                }

                return _connectionString;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the same text as ConnectionString and builds it first if needed.
        /// </summary>
        public override string ToString()
        {
            if (_connectionString == null)
            {
                BuildConnectionString();
            }

            return _connectionString;
        }

        /// <summary>
        /// Sets _connectionString only for a SQL Server dialect; for any other dialect it logs the
        /// dialect name and throws, leaving the field null so the next read tries again.
        /// </summary>
        private void BuildConnectionString()
        {
            // Server must be present before anything is built; the check is labeled with this
            // entry's Name.
            ValueUtility.AssertNotEmptyOrNullString("DataAccessConfig:" + Name, Server);       
            
            // IsSQLServerDialect looks for "mssql" in the lowercased dialect name.
            if (_nhibernateConfiguration.IsSQLServerDialect)
            {
                _connectionString = String.Format(SQLServerConnectionStringTemplate, Server, User, Password, Database);
            }
            else
            {
                Log.Error("Error: Invalid Dialect specified: " + _nhibernateConfiguration.Dialect);
                throw new DataAccessException(ErrorCode.ConfigurationError);
            }
        }
        #endregion
    }
    
    #region Presentation class

    /// <summary>
    /// Maps connection names to their entries; the internal constructor means only this assembly
    /// creates one.
    /// </summary>
    public class ConnectionInformationDictionary : Dictionary<string, ConnectionInformation>
    {
        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        internal ConnectionInformationDictionary()
            : base()
        {
        }
        #endregion        
    }

    /// <summary>
    /// Configuration handler for the DatabaseConnections section; it loads in its constructor and
    /// writes changes back through SaveChangesCore.
    /// </summary>
    public class ConnectionInformationConfiguration : ConfigurationDataHandler, IDisposable
    {
        #region consts

        /// <summary>
        /// Name of the configuration subsection, and also the key of the update flag that is
        /// checked on save.
        /// </summary>
        private string _databaseConnectionsSectionName = "DatabaseConnections";        
        /// <summary>
        /// Attribute names read for each connection parameter on load and written back on save; the
        /// password attribute holds encrypted text.
        /// </summary>
        private string _serverAttributeName = "server";
        private string _databaseAttributeName = "database";
        private string _userAttributeName = "user";
        private string _passwordAttributeName = "password";

        /// <summary>
        /// Dictionary keys used by the matching named properties below; they are public fields, so
        /// reassigning one changes which entry that property returns.
        /// </summary>
        public string SystemConnectionKey = "System";
        public string DefaultConnectionKey = "Default";
        public string ReportsConnectionKey = "Reports";
        public string SearchConnectionKey = "Search";
        public string ConfigurationConnectionKey = "Configuration";
        public string BarcodeConnectionKey = "Barcode";

        #endregion      

        #region Fields
        private ConnectionInformationDictionary _connectionInformationDictionary = null;

        private object _connectionInformationLoadLock = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Setting a non-empty dictionary flags the section for saving; setting null or an empty
        /// dictionary replaces it without setting the flag.
        /// </summary>
        public ConnectionInformationDictionary Connections
        {
            get
            {
                return _connectionInformationDictionary;
            }
            set
            {
                _connectionInformationDictionary = value;
                if (value != null && value.Count > 0)
                {
                    ConfigurationUpdateFlags[_databaseConnectionsSectionName] = true;
                }
            }
        }

        /// <summary>
        /// Each named property returns the entry under its key, or null when the configuration has
        /// no such connection.
        /// </summary>
        public ConnectionInformation System
        {
            get
            {
                if (_connectionInformationDictionary.ContainsKey(SystemConnectionKey))
                {
                    return _connectionInformationDictionary[SystemConnectionKey];
                }

                return null;
            }
        }

        public ConnectionInformation Default
        {
            get
            {
                if (_connectionInformationDictionary.ContainsKey(DefaultConnectionKey))
                {
                    return _connectionInformationDictionary[DefaultConnectionKey];
                }

                return null;
            }
        }

        public ConnectionInformation Reports
        {
            get
            {
                if (_connectionInformationDictionary.ContainsKey(ReportsConnectionKey))
                {
                    return _connectionInformationDictionary[ReportsConnectionKey];
                }

                return null;
            }
        }

        public ConnectionInformation Search
        {
            get
            {
                if (_connectionInformationDictionary.ContainsKey(SearchConnectionKey))
                {
                    return _connectionInformationDictionary[SearchConnectionKey];
                }

                return null;
            }
        }

        public ConnectionInformation Configuration
        {
            get
            {                
                if (_connectionInformationDictionary.ContainsKey(ConfigurationConnectionKey))
                {
                    return _connectionInformationDictionary[ConfigurationConnectionKey];
                }

                return null;
            }
        }

        public ConnectionInformation Barcode
        {
            get
            {
                if (_connectionInformationDictionary.ContainsKey(BarcodeConnectionKey))
                {
                    return _connectionInformationDictionary[BarcodeConnectionKey];
                }

                return null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The load runs inside the constructor, so a missing or empty section surfaces as a
        /// DataAccessException from construction; the manager's ConnectionInformationConfiguration
        /// property constructs a new instance, and so reloads, on every read.
        /// </summary>
        internal ConnectionInformationConfiguration()
            : base(typeof(DataAccess).Namespace)
        {
            LoadConnectionInformation();
        }

        #endregion

        #region Configuration Loading

        void LoadConnectionInformation()
        {
            //If the connection-information dictionary already exists, don't process further
            
            NHibernateConfiguration nhibernateConfiguration = DataAccess.ConfigurationManager.NHibernate;

            if (_connectionInformationDictionary == null)
            {
                lock (_connectionInformationLoadLock)
                {
                    //If another thread has already completed the load step, don't process further
                    if (_connectionInformationDictionary != null)
                        return;

                    _connectionInformationDictionary = new ConnectionInformationDictionary();

                    // The section is looked up under the component root section; a missing section
                    // and an empty parameter set both throw NoConnectionInformation.
                    ConfigurationSection databaseConnectionsSection = base.ComponentRootSection.GetSubsection(_databaseConnectionsSectionName);
                    if (databaseConnectionsSection == null)
                    {
                        throw new DataAccessException(DataAccessErrorCode.NoConnectionInformation);
                    }

                    ConfigurationParametersDictionary connectionParameters = databaseConnectionsSection.GetParameters();

                    if (connectionParameters == null || connectionParameters.Count == 0)
                    {
                        throw new DataAccessException(DataAccessErrorCode.NoConnectionInformation);
                    }

                    // One entry per parameter; the parameter's name becomes both Name and the
                    // dictionary key, and Add throws ArgumentException if that name is already
                    // present.
                    foreach (ConfigurationParameter connectionParameter in connectionParameters.Values)
                    {
                        ConnectionInformation connectionInformation = new ConnectionInformation(nhibernateConfiguration);

                        connectionInformation.Name = connectionParameter.Name;
                        connectionInformation.Server = connectionParameter.GetAttributeValue(_serverAttributeName);
                        connectionInformation.Database = connectionParameter.GetAttributeValue(_databaseAttributeName);
                        connectionInformation.User = connectionParameter.GetAttributeValue(_userAttributeName);
                        // The stored password goes through ComponentEncryption.DecryptData here,
                        // and SaveChangesCore applies EncryptData on the way back.
                        connectionInformation.Password = ComponentEncryption.DecryptData(connectionParameter.GetAttributeValue(_passwordAttributeName));


                        _connectionInformationDictionary.Add(connectionInformation.Name, connectionInformation);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when the section's update flag is set; it then writes all four attributes
        /// for every entry, addressed by entry Name, into the latest copy of the section passed in.
        /// </summary>
        protected override void SaveChangesCore(ConfigurationSection latestComponentRootSection)
        {
            if (ConfigurationUpdateFlags[_databaseConnectionsSectionName])
            {
                ConfigurationSection databaseConnectionsSection = latestComponentRootSection.GetSubsection(_databaseConnectionsSectionName);
                if (databaseConnectionsSection == null)
                {
                    throw new DataAccessException(DataAccessErrorCode.NoConnectionInformation);
                }

                foreach (ConnectionInformation connectionInformation in _connectionInformationDictionary.Values)
                {
                    databaseConnectionsSection.SetParameterAttributeValue(connectionInformation.Name, _serverAttributeName, connectionInformation.Server);
                    databaseConnectionsSection.SetParameterAttributeValue(connectionInformation.Name, _databaseAttributeName, connectionInformation.Database);
                    databaseConnectionsSection.SetParameterAttributeValue(connectionInformation.Name, _userAttributeName, connectionInformation.User);
                    databaseConnectionsSection.SetParameterAttributeValue(connectionInformation.Name, _passwordAttributeName, ComponentEncryption.EncryptData(connectionInformation.Password));
                }
            }
        }

        #endregion

        #region Data Validation

        /**
         * No data needs to be validated here
         * The data sources in the configured dictionary are
         * limited to the configured data sources at all times.
         * If the configuration file has been manipulated, the 
         * application should not run properly, since the expected
         * connections will no longer be available.
         */

        #endregion

        #region IConfigurationDataHandler Members

        public override ConfigurationDataHandler GetDefaultValues()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Empties and drops the dictionary; a second call finds it null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_connectionInformationDictionary != null)
            {
                _connectionInformationDictionary.Clear();
                _connectionInformationDictionary = null;
            }
        }

        #endregion
    }

    #endregion
}
