namespace BrariVan.Core.DataAccess {
	/// <summary>
	/// A collection of inner string constants used within the DataAccess	
	/// component.
	/// </summary>
	public static class DataAccessConstants {

		/// <summary>
		/// These values are NHibernate configuration property keys, so each string must match
		/// NHibernate's own key exactly or the setting is silently ignored.
		/// </summary>
		public const string NHibernateConnectionProvider = "connection.provider";
		public const string NHibernateDialect = "dialect";
		public const string NHibernateConnectionDriverClass = "connection.driver_class";
		public const string NHibernateConnectionString = "connection.connection_string";
		public const string NHibernateUseOuterJoin = "use_outer_join";
		public const string NHibernateQuerySubstitutions = "query.substitutions";
		/// <summary>
		/// With this substitution, true and false written in queries are replaced by 1 and 0 in the
		/// generated SQL.
		/// </summary>
		public const string NHibernateQuerySubstitutionsValues = "true 1, false 0";
		public const string NHibernateUseReflectionOptimizer = "use_reflection_optimizer";
		public const string NHibernateShowSQL = "show_sql";

		public const string NHibernateCacheProvider = "cache.provider_class";
		public const string NHibernateCacheExpiration = "relativeExpiration";
		public const string NHibernateUseQueryCache = "cache.use_query_cache";
		public const string NHibernateCommandTimeout = "command_timeout";
		public const string NHibernateUseProxyValidator = "use_proxy_validator";
		public const string NHibernateGenerateStatistics = "generate_statistics";

		/// <summary>
		/// The default command timeout, in seconds, used when defaultCommandTimeout is not
		/// configured.
		/// </summary>
		public const int DefaultCommandTimeoutValue = 30;
		/// <summary>
		/// The number of ids placed in one IN clause when sqlInClauseBatchSize is not configured.
		/// The configured value is limited to the maximum of 2000. For example, 1200 ids at the
		/// default of 500 run as three queries of 500, 500 and 200.
		/// </summary>
		public const int SQLInClauseBatchSizeDefaultValue = 500;
		public const int SQLInClauseBatchSizeMaximumValue = 2000;

		/// <summary>Specifies a set of assemblies to load.</summary>
		public const string Assemblies = "assemblies";

		/// <summary>
		/// The keys from here on are this component's own configuration keys, which are separate
		/// from the NHibernate property keys above.
		/// </summary>
		public const string DefaultCommandTimeout = "defaultCommandTimeout";
		public const string SQLInClauseBatchSize = "sqlInClauseBatchSize";

		/// <summary>Specifies whether to apply the session level security</summary>
		public const string EnableSecurityCredentials = "enableSecurityCredentials";

		/// <summary>Specifies whether a connection session always applies the user context</summary>
		public const string AlwaysSetSecurityContext = "alwaysSetSecurityContext";

		public const string EmitConnectionDebuggingInfo = "emitConnectionDebuggingInfo";

		public const string DBSessionPoolsSectionName = "dbSessionPools";

		/// <summary>
		/// These are the attribute names read for each pool in the dbSessionPools section.
		/// blockMode takes the value Blocking or NonBlocking, both defined below.
		/// </summary>
		public const string ConnectionStringAttribute = "connectionString";
		public const string ConnectionTimeoutIntervalAttribute = "connectionTimeoutInterval";
		public const string ConnectionPoolCapacityAttribute = "connectionPoolCapacity";
		public const string BlockModeAttribute = "blockMode";

		/// <summary>Specifies a type name corresponding to a standard connection</summary>
		public const string DefaultDBSessionType = "Default";

		/// <summary>Specifies a type name corresponding to a system connection</summary>
		public const string SystemDBSessionType = "System";

		/// <summary>Specifies all NHibernate specific properties</summary>
		public const string NHibernateSectionName = "NHibernate";

		/// <summary>Specifies an NHibernate connectionProvider to instantiate</summary>
		public const string ConnectionProviderParameter = "connectionProvider";

		/// <summary>Specifies an NHibernate dialect to instantiate</summary>
		public const string DialectParameter = "dialect";

		/// <summary>Specifies an NHibernate driver class to instantiate</summary>
		public const string DriverClassParameter = "driverClass";

		/// <summary>Specifies an NHibernate interceptor class to instantiate</summary>
		public const string InterceptorClassParameter = "interceptorClass";

		/// <summary>Specifies that you want to see generated SQL statements</summary>
		public const string ShowSQLParameter = "showSQL";

		/// <summary>Specifies an NHibernate cache provider class to instantiate</summary>
		public const string CacheProviderParameter = "cacheProvider";

		/// <summary>Specifies how long to keep items in the cache provider</summary>
		public const string CacheExpirationParameter = "cacheExpiration";

		public const string QueryDuplicateRemoval = "queryDuplicateRemoval";

		/// <summary>Specifies all the logging parameters for debugging NHibernate.</summary>
		public const string NHibernateLoggingSectionName = "Logging";

		/// <summary>Specifies whether NHibernate-specific debug logging is enabled. Defaults to true.</summary>
		public const string NHibernateLoggingEnabledParameter = "enabled";

		/// <summary>Specifies an optional set of log appenders to configure for logging.</summary>
		public const string NHibernateLoggingAppendersParameter = "appenders";

		/// <summary>Specifies a comma-separated list of logger namespaces to monitor using log4net.</summary>
		public const string NHibernateLoggingNamespacesAttribute = "namespaces";

		/// <summary>Specifies the (optional) output location to log to, which may be set to the following: Framework-to send debug output to the debug framework; ConsoleAppender-to send debug output to the console; and RollingFileAppender-to send debug output to a log file.</summary>
		public const string NHibernateLoggingOutputAttribute = "output";

		/// <summary>Specifies the name of the file that the NHibernate logger will store data to. Required if the "output" attribute is set to RollingFileAppender. Defaults to NHibernate.log.</summary>
		public const string NHibernateLoggingFileNameAttribute = "filename";

		/// <summary>Specifies (optional) overrides to the default debug output level that defines what notes, warnings, and errors your NHibernate logger should capture. Values are debug, info, warn, error, fatal, and off. Defaults to debug.</summary>
		public const string NHibernateLoggingLevelAttribute = "level";

		/// <summary>Specifies the (optional) logging pattern for log4net to use when logging. Defaults to "%m%n".</summary>
		public const string NHibernateLoggingPatternAttribute = "pattern";

		/// <summary>Specifies the root log level.Defaults to whatever you have set in the normal log4net root log level.</summary>
		public const string NHibernateLoggingRootLogger = "root";

		/// <summary>
		/// These procedure names must match the names in the database exactly. Setting and dropping
		/// the security context both take the same CredentialKey parameter.
		/// </summary>
		public static readonly string SetSecurityContextStoredProcedure = "RowLevelSecurity$setSecurityContext";
		public static readonly string DropSecurityContextStoredProcedure = "RowLevelSecurity$dropSecurityContext";
		public static readonly string CredentialKeyParameterName = "CredentialKey";
		public static readonly string BeginAutoLogActivityStoredProcedure = "zp$BeginAutoLogActivity";
		public static readonly string EndAutoLogActivityStoredProcedure = "zp$EndAutoLogActivity";

		/// <summary>
		/// The AutoLogActivityIdParameterName and ActivitySystemResourceIdParameterName constants
		/// hold the same string, so either one binds the same procedure parameter.
		/// </summary>
		public const string AutoLogActivityIdParameterName = "ActivitySystemResourceId";
		public const string AutoLogActivityTransactionIdParameterName = "DbChangeLogTransactionId";
		public const string AutoLogPrincipalNameParameterName = "PrincipalName";
		public const string ActivitySystemResourceIdParameterName = "ActivitySystemResourceId";
		public const string SqlServerConnectionDialect = "NHibernate.Dialect.MsSql2000Dialect";

		/// <summary>
		/// Kept as a string because it is written straight into the NHibernate configuration. Its
		/// unit is whatever the configured cache provider uses.
		/// </summary>
		public static readonly string DefaultCacheExpirationValue = "300";
		public static readonly string BOMCollectionType = "BrariVan.Core.BOM.IBOMCollection";

		/// <summary>
		/// These are member names that are read by reflection, so renaming the matching field or
		/// property in the target type breaks the lookup at run time without any compile error.
		/// </summary>
		public const string LazyPersistentObjectDBSessionField = "_session";
		public const string InterceptorISessionField = "interceptor";
		public const string NHibernatePersistentCollectionSessionProperty = "Session";
		public const string NHibernatePersistentCollectionIsConnectedToSessionProperty = "IsConnectedToSession";
		public const string NHibernateSessionIsConnectedProperty = "IsConnected";
		public const string NHibernateSessionIsOpenProperty = "IsOpen";

		public const string Blocking = "Blocking";
		public const string NonBlocking = "NonBlocking";

		public const string DsnInformationParameter = "dsnInformation";
		public static readonly string PathEnvironmentVariable = "PATH";
		public const string DsnNameAttribute = "dsnName";
		public const string DsnDescriptionAttribute = "dsnDescription";

		/// <summary>
		/// This must equal the installed ODBC driver name that ConfigureDSN is given.
		/// </summary>
		public const string DsnSQLServerDriveName = "SQL Server";
	}
}
