#region Using Statements
using System;

using BrariVan.Core.Configuration;
using BrariVan.Core.Configuration.XML;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

using BrariVan.Deployment.Common;
#endregion

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Configuration class for DataAccess namespace
    /// </summary>
    public class GeneralConfiguration : ConfigurationDataHandler
    {
        #region Fields
        
        private string _assemblies = "";
        /// <summary>
        /// Used unchanged when defaultCommandTimeout is absent.
        /// </summary>
        private int _defaultCommandTimeout = DataAccessConstants.DefaultCommandTimeoutValue;
        /// <summary>
        /// Stays at 500 when the setting is absent; a configured value is capped at 2000.
        /// </summary>
        private int _sqlInClauseBatchSize = DataAccessConstants.SQLInClauseBatchSizeDefaultValue;
        private bool _enableSecurityCredentials = true;
        private bool _alwaysSetSecurityContext = true;
        private bool _emitConnectionDebuggingInfo;

        /// <summary>
        /// DSN name
        /// </summary>
        private string _dsnName = "";

        /// <summary>
        /// DSN description
        /// </summary>
        private string _dsnDescription = "";

        /// <summary>
        /// Default DBSessionPoolConfiguration
        /// </summary>
        private DBSessionPoolConfiguration _defaultDBSessionPool;

        /// <summary>
        /// System DBSessionPoolConfiguration object
        /// </summary>
        private DBSessionPoolConfiguration _systemDBSessionPool;

        /// <summary>
        /// Lock object used when loading general configuration
        /// </summary>
        static private object _generalConfigurationLoadLock = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Loads in the constructor, so a missing dbSessionPools section or an unknown connection
        /// key fails construction.
        /// </summary>
        internal GeneralConfiguration()
            : base(typeof(DataAccess).Namespace)
        {
            LoadInformation();
        }

        #endregion


        #region Configuration Loading


        /// <summary>
        /// Gets the number of milliseconds to wait when 
        /// trying to get a connection
        /// </summary>
        public double ConnectionBlockingTimeout
        {
            // Fixed at 30000 ms and not read from configuration.
            get { return 30000; }
        }

        /// <summary>
        /// Gets the size of the Sql In Clause batches.
        /// </summary>
        public int SQLInClauseBatchSize
        {
            get { return _sqlInClauseBatchSize; }
        }
        
        /// <summary>
        /// Gets the names of any additional assembly files that will
        /// contain persistent types and NHibernate mapping files
        /// </summary>
        public string Assemblies
        {
            get { return _assemblies; }
        }

        /// <summary>
        /// Gets the default SQL Command object Timeout
        /// </summary>
        public int DefaultCommandTimeout
        {
            get { return _defaultCommandTimeout; }
        }       

        /// <summary>
        /// Gets whether or not security credentials should be enabled
        /// </summary>
        public bool EnableSecurityCredentials
        {
            get { return _enableSecurityCredentials; }
        }

        /// <summary>
        /// Gets whether or not to emit diagnostic info.
        /// to logs when opening and closing Nhibernate connectinos. Used for debugging
        /// only. This info will be emitted as debug level log messages.
        /// </summary>
        public bool EmitConnectionDebuggingInfo
        {
            get { return _emitConnectionDebuggingInfo; }
        }

        /// <summary>
        /// Gets whether or not to always set security context on sessions.
        /// By default, security context will only be set if security credentials are
        /// available and security is enabled.  When true, regardless of security credentials
        /// or the state of these general configuration settings, security context will
        /// always be set on NHibernate sessions.
        /// </summary>
        public bool AlwaysSetSecurityContext
        {
            get { return _alwaysSetSecurityContext; }
        }

        /// <summary>
        /// Gets the default DBSessionPool configuration object
        /// </summary>
        public DBSessionPoolConfiguration DefaultDBSessionPool
        {
            get { return _defaultDBSessionPool; }
        }

        /// <summary>
        /// Gets the system DBSessionPool configuration object
        /// </summary>
        public DBSessionPoolConfiguration SystemDBSessionPool
        {
            get { return _systemDBSessionPool; }
        }

        #region DSN methods, properties
        /// <summary>
        /// Gets the DSN attributes string
        /// </summary>
        public string DsnAttributes
        {
            get { return GetDsnAttributeString(); }
        }

        /// <summary>
        /// Gets the name of the DSN
        /// </summary>
        public string DsnName
        {
            get { return _dsnName; }
        }

        /// <summary>
        /// Gets the attributes of the DNS
        /// </summary>
        /// <returns></returns>
        private string GetDsnAttributeString()
        {
            // Needs a connection named "Default"; if there is none, the lookup returns null and
            // this throws.
            string datasource = DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.Server;
            string database = DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.Database;
            if (datasource.Contains(":"))
            {
                // Keeps only the text before the first ':', so "host:1433" gives "host".
                string[] values = datasource.Split(':');//just get the machine name from the configuration);
                datasource = values[0];
            }

            // The result is a double-null-terminated list of key=value pairs separated by null
            // characters. Example: name "D", description "X", server "host" and database "Main"
            // give "DSN=D\0Description=X\0SERVER=host\0DATABASE=Main\0\0".
            return String.Format("DSN={0}\0Description={1}\0SERVER={2}\0DATABASE={3}\0\0", _dsnName, _dsnDescription, datasource, database);
        }
        #endregion
        /// <summary>
        /// Loads configs
        /// </summary>
        private void LoadInformation()
        {
            // There is no null check here, so the assemblies parameter and its list attribute must
            // exist.
            _assemblies = DataAccess.Configuration.GetStringParameter(DataAccessConstants.Assemblies).GetAttribute("list").Value;

            StringConfigurationParameter defaultCommandTimeout = DataAccess.Configuration.GetStringParameter(DataAccessConstants.DefaultCommandTimeout);
            int commandTimeout;
            // A value that does not parse keeps the default of 30.
            if (defaultCommandTimeout != null && int.TryParse(defaultCommandTimeout.Value, out commandTimeout))
            {
                _defaultCommandTimeout = commandTimeout;
            }

            if (Log.IsDebugLoggingEnabled)
            {
                Log.Debug("Default Command Timeout: " + _defaultCommandTimeout);
            }

            StringConfigurationParameter sqlParamCount = DataAccess.Configuration.GetStringParameter(DataAccessConstants.SQLInClauseBatchSize);
            int batchSize;
            // A value that does not parse, or is not positive, keeps the default of 500.
            if (sqlParamCount != null && int.TryParse(sqlParamCount.Value, out batchSize) && batchSize > 0)
            {
                // don't allow batch size to go over 2000
                _sqlInClauseBatchSize = Math.Min(batchSize, DataAccessConstants.SQLInClauseBatchSizeMaximumValue);
            }

            if (Log.IsDebugLoggingEnabled)
            {
                Log.Debug("SQL 'in' Clause Batch Size: " + _sqlInClauseBatchSize);
            }
            // Reset to the default first because the load can run on an instance whose field was
            // set earlier.
            _enableSecurityCredentials = true;
            StringConfigurationParameter enableSecurityCredentials = DataAccess.Configuration.GetStringParameter(DataAccessConstants.EnableSecurityCredentials);
            bool enable;
            // A value that does not parse keeps the default of true.
            if (enableSecurityCredentials != null && bool.TryParse(enableSecurityCredentials.Value, out enable))
            {
                _enableSecurityCredentials = enable;
            }

            //in a thin client or remote service client configuration, or when remote data caching via the Brarivan web client
            //directory configuration is enabled, always set 
            //security context
            _alwaysSetSecurityContext = RampComponentConfiguration.IsRemoteServiceClient || DeploymentValues.IsBrariVanWebClientDataCacheDirectoryEnabled;

            _emitConnectionDebuggingInfo = false;           
            StringConfigurationParameter emitConnectionDebugInfo = DataAccess.Configuration.GetStringParameter(DataAccessConstants.EmitConnectionDebuggingInfo);
            if (emitConnectionDebugInfo != null)
            {
                bool.TryParse(emitConnectionDebugInfo.Value, out _emitConnectionDebuggingInfo);
            }

            //Load the NH Session pools, parameterize the sizes and blocking times
            ConfigurationSection dbSessionPools = DataAccess.Configuration.GetSubsection(DataAccessConstants.DBSessionPoolsSectionName);
            // Both the Default and System pools must be configured; a missing one throws from the
            // null dereference below.
            StringConfigurationParameter defaultDBSessionPoolParameter = dbSessionPools.GetStringParameter(DataAccessConstants.DefaultDBSessionType);
            StringConfigurationParameter systemDBSessionPoolParameter = dbSessionPools.GetStringParameter(DataAccessConstants.SystemDBSessionType);

            //get connection string keys
            string defaultConnectionKey = defaultDBSessionPoolParameter.GetAttribute(DataAccessConstants.ConnectionStringAttribute).Value;
            string systemConnectionKey = systemDBSessionPoolParameter.GetAttribute(DataAccessConstants.ConnectionStringAttribute).Value;

            //get connection string values from the connection information configuration
            ConnectionInformationConfiguration connectionInformationConfiguration = DataAccess.ConfigurationManager.ConnectionInformationConfiguration;
            ConnectionInformation defaultConnectionInformation;
            ConnectionInformation systemConnectionInformation;
            // Pool parameters name connection keys, which are resolved through a fresh
            // ConnectionInformationConfiguration that reloads the connections.
            connectionInformationConfiguration.Connections.TryGetValue(defaultConnectionKey, out defaultConnectionInformation);
            connectionInformationConfiguration.Connections.TryGetValue(systemConnectionKey, out systemConnectionInformation);

            if (defaultConnectionInformation == null)
            {
                Log.Fatal("ERROR: No connection information found for connection name: " + defaultConnectionKey);
                throw new FrameworkException(DataAccessErrorCode.InitializationError);
            }

            if (systemConnectionInformation == null)
            {
                Log.Fatal("ERROR: No connection information found for connection name: " + systemConnectionKey);
                throw new FrameworkException(DataAccessErrorCode.InitializationError);
            }

            // Reading ConnectionString here builds it, so a non-SQL Server dialect or an empty
            // server fails during load.
            string defaultConnectionString = defaultConnectionInformation.ConnectionString;
            string systemConnectionString = systemConnectionInformation.ConnectionString;
            string defaultDBSessionConnectionTimeoutInterval = GetConnectionTimeoutInterval(defaultDBSessionPoolParameter);
            string systemDBSessionConnectionTimeoutInterval = GetConnectionTimeoutInterval(systemDBSessionPoolParameter);
            string defaultDBSessionConnectionPoolCapacity = GetConnectionPoolCapacity(defaultDBSessionPoolParameter);
            string systemDBSessionConnectionPoolCapacity = GetConnectionPoolCapacity(systemDBSessionPoolParameter);
            string defaultDBSessionBlockMode = GetBlockMode(defaultDBSessionPoolParameter);
            string systemDBSessionBlockMode = GetBlockMode(systemDBSessionPoolParameter);

            _defaultDBSessionPool = new DBSessionPoolConfiguration(DataAccessConstants.DefaultDBSessionType, defaultConnectionString, defaultDBSessionConnectionTimeoutInterval, defaultDBSessionConnectionPoolCapacity, defaultDBSessionBlockMode);
            _systemDBSessionPool = new DBSessionPoolConfiguration(DataAccessConstants.SystemDBSessionType, systemConnectionString, systemDBSessionConnectionTimeoutInterval, systemDBSessionConnectionPoolCapacity, systemDBSessionBlockMode);

            // The DSN name and description stay empty when this parameter is absent.
            ConfigurationParameter parameter = DataAccess.Configuration.GetParameter(DataAccessConstants.DsnInformationParameter);
            if (parameter != null)
            {
                _dsnName = parameter.GetAttributeValue(DataAccessConstants.DsnNameAttribute);
                _dsnDescription = parameter.GetAttributeValue(DataAccessConstants.DsnDescriptionAttribute);
            }

        }

        /// <summary>
        /// Get the timeout interval from the configuration
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private string GetConnectionTimeoutInterval(StringConfigurationParameter parameter)
        {
            // Returned as-is when the attribute is absent; any present value is passed through
            // unchecked.
            string timeoutInterval = "-1";
            //If the parameter is not specified in the configuration file, use the default value of -1:
            ParameterAttribute attribute = parameter.GetAttribute(DataAccessConstants.ConnectionTimeoutIntervalAttribute);
            if (attribute != null)
            {
                timeoutInterval = attribute.Value;
            }
            return timeoutInterval;
        }

        /// <summary>
        /// Get the connection pool capacity from the configuration
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private string GetConnectionPoolCapacity(StringConfigurationParameter parameter)
        {
            string poolCapacity = "10";
            //If the parameter is not specified in the configuration file, use the default value of 10:
            ParameterAttribute attribute = parameter.GetAttribute(DataAccessConstants.ConnectionPoolCapacityAttribute);
            if (attribute != null)
            {
                poolCapacity = attribute.Value;
            }
            return poolCapacity;
        }

        /// <summary>
        /// Get the block mode from the configuration
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private string GetBlockMode(StringConfigurationParameter parameter)
        {
            string blockMode = DataAccessConstants.Blocking;
            //If the parameter is not specified in the configuration file, use the default value of "Blocking":
            ParameterAttribute attribute = parameter.GetAttribute(DataAccessConstants.BlockModeAttribute);
            if (attribute != null)
            {
                blockMode = attribute.Value;
            }
            return blockMode;
        }

        #endregion

        #region ConfigurationDataHandler implementations

        /// <summary>
        /// Called by base SaveConfiguration method to save configuration information.  Nothing is changed by the
        /// General configuration, so there is nothing to save.
        /// </summary>
        /// <param name="latestComponentRootSection"></param>
        protected override void SaveChangesCore(ConfigurationSection latestComponentRootSection)
        {
        }

        public override ConfigurationDataHandler GetDefaultValues()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

    }
}
