/*
 * Reads the NHibernate subsection of the DataAccess configuration into a static dictionary of
 * name-to-string settings and exposes typed getters over it. Every NHibernateConfiguration
 * instance shares that dictionary. The first construction loads the section under a static lock,
 * and later constructions find the dictionary set and skip the work. While loading, an enabled and
 * valid logging subsection is turned into a log4net XML document kept in a static field. Getters
 * return null, false, true or a default when a setting is missing, and nothing here is written
 * back on save.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using BrariVan.Core.Configuration;
using BrariVan.Core.Configuration.XML;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Presentation class
    /// </summary>
    public class NHibernateConfigurationDictionary : Dictionary<string, string>
    {
        #region Constructors
        /// <summary>
        /// constructor
        /// </summary>
        internal NHibernateConfigurationDictionary()
            : base()
        {
        }
        #endregion     
    }

    /// <summary>
    /// This class implements the configuration interface for the
    /// DataAccess library. In addition to the storage and retrieval of
    /// enterprise settings it also provides an interface for getting
    /// NHibernate configuration data.
    /// </summary>
    public class NHibernateConfiguration: ConfigurationDataHandler
    {
        #region Fields

        /// <summary>
        /// Name of the configuration subsection that holds the NHibernate settings.
        /// </summary>
        const string NHibernateSectionName = "NHibernate";
        /// <summary>
        /// Setting names used as dictionary keys; the dictionary uses the default case-sensitive
        /// string comparer, so they must match the parameter names in the section exactly.
        /// </summary>
        const string ConnectionProviderParameterName = "connectionProvider";
        const string DialectParameterName = "dialect";
        const string DriverClassParameterName = "driverClass";
        const string InterceptorClassParameterName = "interceptorClass";
        const string ShowSQLParameterName = "showSQL";
        const string CacheProviderParameterName = "cacheProvider";
        const string CacheExpirationParameterName = "cacheExpiration";
        const string UseProxyValidatorParameterName = "useProxyValidator";
        const string GenerateStatisticsParameterName = "generateStatistics";
        /// <summary>
        /// Substring that IsSQLServerDialect searches for in the lowercased dialect name.
        /// </summary>
        const string SQLServerDialectMarker = "mssql";

        /// <summary>
        /// Null until a load completes; once set, it is shared by all instances and is not
        /// reassigned by anything in this class.
        /// </summary>
        static NHibernateConfigurationDictionary _configurationDictionary = null;

        /// <summary>
        /// Static, so concurrent first constructions on different instances still load only once.
        /// </summary>
        static private object _nhibernateConfigurationLoadLock = new object();
        /// <summary>
        /// Stays null unless logging is enabled and the logging subsection builds a valid document.
        /// </summary>
        static private XmlDocument _loggingConfiguration = null ;

        /// <summary>
        /// Gets the XML document fragement that is used to configure NHibernate Trace logging. This method will
        /// return null when NHibernate logging has not been configured at all or when logging has been
        /// configured incorrectly.
        /// </summary>
        public XmlDocument LoggingConfiguration
        {
            get { return _loggingConfiguration; }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Each string getter returns null when its setting is absent.
        /// </summary>
        public string ConnectionProvider
        {
            get { if (!_configurationDictionary.ContainsKey(ConnectionProviderParameterName)) return null; return _configurationDictionary[ConnectionProviderParameterName]; }
        }

        public string Dialect
        {
            get
            {
                if (!_configurationDictionary.ContainsKey(DialectParameterName)) return null; return _configurationDictionary[DialectParameterName];
            }
        }        

        public bool UseProxyValidator
        {
            // True when absent, as in NHibernate; throws if the value is not "True" or "False", in any case.
            get { if (!_configurationDictionary.ContainsKey(UseProxyValidatorParameterName)) return true; return Boolean.Parse(_configurationDictionary[UseProxyValidatorParameterName]); }
        }

        /// <summary>
        /// False when absent; Boolean.Parse accepts "true" or "false" in any case, ignores
        /// surrounding whitespace, and throws FormatException on anything else.
        /// </summary>
        public bool GenerateStatistics
        {
            get{ if (!_configurationDictionary.ContainsKey(GenerateStatisticsParameterName)) return false; return Boolean.Parse(_configurationDictionary[GenerateStatisticsParameterName]); }
        }

        /// <summary>
        /// Get a value indicating whether or not the NHibernate dialect being used is for SQL Server
        /// </summary>
        public bool IsSQLServerDialect
        {
            // Case-insensitive match on the dialect name: "NHibernate.Dialect.MsSql2005Dialect"
            // lowercases to a string containing "mssql" and gives true.
            get { return Dialect.ToLower().Contains(SQLServerDialectMarker); }
        }

        public string DriverClass
        {
            get { if (!_configurationDictionary.ContainsKey(DriverClassParameterName)) return null; return _configurationDictionary[DriverClassParameterName]; }
        }


        public string InterceptorClass
        {
            get { if (!_configurationDictionary.ContainsKey(InterceptorClassParameterName)) return null; return _configurationDictionary[InterceptorClassParameterName]; }
        }

        /// <summary>
        /// More lenient than GenerateStatistics: only "true" in any case gives true, and any other
        /// value, including "yes" or null, gives false without throwing.
        /// </summary>
        public bool ShowSQL
        {
            get 
            {
                if (!_configurationDictionary.ContainsKey(ShowSQLParameterName)) return false;
                string show = _configurationDictionary[ShowSQLParameterName];
                if (show == null) return false;
                return "true".Equals(show.ToLower());
            }
        }

        public string CacheProvider
        {
            get { if (!_configurationDictionary.ContainsKey(CacheProviderParameterName)) return null; return _configurationDictionary[CacheProviderParameterName]; }
        }

        public int CacheExpiration
        {
            get
            {
                int exp = 0;
                // Starts from the default value; a value that is present but cannot be parsed
                // also gives the default.
                Int32.TryParse(DataAccessConstants.DefaultCacheExpirationValue, out exp);
                if (!_configurationDictionary.ContainsKey(CacheExpirationParameterName)) return exp;
                string cache = _configurationDictionary[CacheExpirationParameterName];
                if (cache == null) return exp;
                int configured;
                // A setting of "600" gives 600; "10m" fails to parse and gives the default.
                return Int32.TryParse(cache, out configured) ? configured : exp;
            }
        }      

        #endregion

        #region Constructors

        /// <summary>
        /// Each construction calls the loader, but only the first one that completes does any
        /// reading.
        /// </summary>
        internal NHibernateConfiguration()
            : base(typeof(DataAccess).Namespace)
        {
            LoadInformation();
        }

        #endregion

        #region Configuration Loading

        /// <summary>
        /// Double-checked loading of the shared static dictionary, so constructions read the section
        /// until one of them has loaded it in full.
        /// </summary>
        private void LoadInformation()
        {
            //If the configuration dictionary already exists, don't process further
            if (_configurationDictionary == null)
            {
                lock (_nhibernateConfigurationLoadLock)
                {
                    //If another thread has already completed the load step, don't process further
                    if (_configurationDictionary != null)
                        return;

                    // Filled before it is published, so no other thread reads a partial dictionary,
                    // and a failed load leaves none and is tried again by the next construction.
                    NHibernateConfigurationDictionary configurationDictionary = new NHibernateConfigurationDictionary();

                    // A missing subsection, or one with no parameters, throws
                    // NoProviderConfigurationInformation; the local dictionary is then dropped and
                    // the shared one stays null.
                    ConfigurationSection nhibernateSection = base.ComponentRootSection.GetSubsection(NHibernateSectionName);
                    if (nhibernateSection == null)
                    {
                        throw new DataAccessException(DataAccessErrorCode.NoProviderConfigurationInformation);
                    }

                    ConfigurationParametersDictionary nhibernateParameters = nhibernateSection.GetParameters();

                    if (nhibernateParameters == null || nhibernateParameters.Count == 0)
                    {
                        throw new DataAccessException(DataAccessErrorCode.NoProviderConfigurationInformation);
                    }

                    // Each parameter is read again as a string parameter to get its value, which
                    // is stored under the parameter's name.
                    foreach (ConfigurationParameter nhibernateParameter in nhibernateParameters.Values)
                    {
                        StringConfigurationParameter parameter = nhibernateSection.GetStringParameter(nhibernateParameter.Name);

                        // If a name repeats, Add throws ArgumentException and the load is aborted.
                        configurationDictionary.Add(nhibernateParameter.Name, parameter.Value);
                    }

                    //load the NHibernate logging information from the configuration
                    try
                    {
                        // Any exception while building the logging document is caught below, so
                        // logging setup never stops the settings from being published.
                        ConfigurationSection loggingSection = nhibernateSection.GetSubsection(DataAccessConstants.NHibernateLoggingSectionName);

                        if (loggingSection == null)
                        {
                            Log.Warn("NHibernate logging is not being configured.  No configuration section is found.");
                        }
                        else
                        {
                            StringConfigurationParameter enabledParam = loggingSection.GetStringParameter(DataAccessConstants.NHibernateLoggingEnabledParameter);
                            // Only a value of "true", in any case, turns logging on; a missing
                            // parameter leaves it off.
                            if (enabledParam != null && enabledParam.Value.ToLower().Equals("true"))
                            {
                                // The builder returns null for an invalid setup, which leaves
                                // LoggingConfiguration null.
                                _loggingConfiguration = GetNHibernateLoggingConfiguration(loggingSection);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        //Do nothing here... log with error level only and continue processing...
                        Log.Error("Exception when attempting to setup NHibernate logging: " + ErrorUtility.GetExceptionReport(ex));
                    }

                    _configurationDictionary = configurationDictionary;
                }
            }
        }


        /// <summary>
        /// Builds a log4net document with all appender elements first, followed by the root and
        /// logger elements. For a root appender X with console output and no namespaces it gives
        /// &lt;log4net&gt;&lt;appender name="XAppender"
        /// type="log4net.Appender.ConsoleAppender"&gt;&lt;layout&gt;…&lt;/layout&gt;&lt;/appender&gt;&lt;root&gt;&lt;level/&gt;&lt;appender-ref
        /// ref="XAppender"/&gt;&lt;/root&gt;&lt;/log4net&gt;. Any invalid appender makes the whole
        /// method return null.
        /// </summary>
        private XmlDocument GetNHibernateLoggingConfiguration(ConfigurationSection nhibernateLoggingSection)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode logConfigRoot = doc.CreateElement("", "log4net", "");

            doc.AppendChild(logConfigRoot);

            List<XmlElement> appenderNodes = new List<XmlElement>();
            List<XmlElement> loggerNodes = new List<XmlElement>();

            //get all the nhibernate configured appender names
            ListConfigurationParameter appenders = (ListConfigurationParameter)nhibernateLoggingSection.GetParameter(DataAccessConstants.NHibernateLoggingAppendersParameter);
            if (appenders == null)
            {
                //If you don't have the appenders configured, there is nothing to configure
                Log.Warn("Cannot configure NHibernate logging without namespaces defined");
                return null;
            }

            // Set when any listed appender's lowercased name equals the root logger constant;
            // without such an appender the method returns null at the end.
            bool rootFound = false;

            //cycle through appenders and build configuration
            foreach (string appenderName in appenders.Value)
            {
                if (appenderName.ToLower().Equals(DataAccessConstants.NHibernateLoggingRootLogger))
                {
                    rootFound = true;
                }

                // Each listed name must also exist as a string parameter in the same section,
                // carrying the attributes read here.
                StringConfigurationParameter appender = nhibernateLoggingSection.GetStringParameter(appenderName);
                ParameterAttribute nameSpaces = appender.GetAttribute(DataAccessConstants.NHibernateLoggingNamespacesAttribute);
                ParameterAttribute output = appender.GetAttribute(DataAccessConstants.NHibernateLoggingOutputAttribute);
                
                ParameterAttribute fileName = appender.GetAttribute(DataAccessConstants.NHibernateLoggingFileNameAttribute);
                ParameterAttribute level = appender.GetAttribute(DataAccessConstants.NHibernateLoggingLevelAttribute);
                ParameterAttribute pattern = appender.GetAttribute(DataAccessConstants.NHibernateLoggingPatternAttribute);

                // Output and level are required; file name, pattern and namespaces are optional.
                if (output == null || level == null)
                {
                    Log.Warn("Cannot configure NHibernate logging without a proper level or output attribute: " + appenderName);
                    return null;
                }

                XmlElement appenderNode = doc.CreateElement("appender");
                // The "Appender" suffix forms the name that the appender-ref elements below point
                // back to, e.g. "Sql" becomes "SqlAppender".
                appenderNode.SetAttribute("name", appenderName + "Appender");

                // Output is matched case-insensitively: "console" gives a console appender, "file"
                // gives a rolling file appender, and anything else aborts.
                if (output.Value.ToLower().Equals("console"))
                {
                    appenderNode.SetAttribute("type", "log4net.Appender.ConsoleAppender");
                }
                else if (output.Value.ToLower().Equals("file"))
                {
                    appenderNode.SetAttribute("type", "log4net.Appender.RollingFileAppender");
                }
                else
                {
                    Log.Warn("Cannot configure NHibernate logging without a proper logger output: " + appenderName);
                    return null;
                }

                XmlElement layoutNode = doc.CreateElement("layout");
                layoutNode.SetAttribute("type", "log4net.Layout.PatternLayout");

                XmlElement convPatternNode = doc.CreateElement("conversionPattern");

                if (pattern == null)
                {
                    // Default layout: date, thread, caller location, message and newline.
                    convPatternNode.SetAttribute("value", "%d [%t] %l - %m%n");
                }
                else
                {
                    convPatternNode.SetAttribute("value", pattern.Value);
                }

                layoutNode.AppendChild(convPatternNode);
                appenderNode.AppendChild(layoutNode);

                // File output also gets a file name, appending, and rolling by date.
                if (output.Value.ToLower().Equals("file"))
                {
                    //add additional params for file logging
                    XmlElement fileNode = doc.CreateElement("file");

                    if (fileName == null)
                    {
                        Log.Info("Using default filename for NHibernate file logging: " + appenderName + ".log");
                        // For example, appender "Sql" logs to "Sql.log".
                        fileNode.SetAttribute("value", appenderName + ".log");
                    }
                    else
                    {
                        fileNode.SetAttribute("value", fileName.Value);
                    }

                    XmlElement appendToFileNode = doc.CreateElement("appendToFile");
                    appendToFileNode.SetAttribute("value", "true");

                    XmlElement datePatternNode = doc.CreateElement("datePattern");
                    // With rollingStyle Date, log4net starts a new file when the yyyyMMdd date
                    // changes.
                    datePatternNode.SetAttribute("value", "yyyyMMdd");

                    XmlElement rollingStyleNode = doc.CreateElement("rollingStyle");
                    rollingStyleNode.SetAttribute("value", "Date");

                    appenderNode.AppendChild(fileNode);
                    appenderNode.AppendChild(appendToFileNode);
                    appenderNode.AppendChild(datePatternNode);
                    appenderNode.AppendChild(rollingStyleNode);
                }

                appenderNodes.Add(appenderNode);


                // An appender without namespaces must be the root one and becomes a <root>
                // element; a root-named appender that lists namespaces only gets logger elements,
                // though it still sets rootFound.
                if (nameSpaces == null)
                {
                    //if no namespace is found - meaning that it's the root
                    //only setup when that's the case
                    if (!appenderName.ToLower().Equals(DataAccessConstants.NHibernateLoggingRootLogger))
                    {
                        Log.Warn("Cannot configure NHibernate logging without a root logger definition");
                        return null;
                    }

                    XmlElement rootNode = doc.CreateElement("root");

                    XmlElement levelNode = doc.CreateElement("level");
                    levelNode.SetAttribute("value", level.Value);

                    XmlElement appenderRefNode = doc.CreateElement("appender-ref");
                    appenderRefNode.SetAttribute("ref", appenderName + "Appender");

                    rootNode.AppendChild(levelNode);
                    rootNode.AppendChild(appenderRefNode);

                    loggerNodes.Add(rootNode);
                }
                else
                {
                    // Names are split on ',' and trimmed, so "A, B" gives loggers named "A" and "B".
                    string[] namespaces = nameSpaces.Value.Split(",".ToCharArray());

                    foreach (string nameSpace in namespaces)
                    {
                        // One logger per namespace, each carrying the appender's level and a
                        // reference to that appender.
                        XmlElement loggerNode = doc.CreateElement("logger");
                        loggerNode.SetAttribute("name", nameSpace.Trim());

                        XmlElement levelNode = doc.CreateElement("level");
                        levelNode.SetAttribute("value", level.Value);

                        XmlElement appenderRefNode = doc.CreateElement("appender-ref");
                        appenderRefNode.SetAttribute("ref", appenderName + "Appender");

                        loggerNode.AppendChild(levelNode);
                        loggerNode.AppendChild(appenderRefNode);

                        loggerNodes.Add(loggerNode);
                    }
                }
            }

            if (!rootFound)
            {
                Log.Warn("Cannot configure NHibernate logging without a root logger definition");
                return null;
            }

            //create document
            foreach (XmlElement appenderNode in appenderNodes)
            {
                // Elements are attached only after every appender has been validated, so a null
                // return earlier discards the partly built document.
                logConfigRoot.AppendChild(appenderNode);
            }

            foreach (XmlElement loggerNode in loggerNodes)
            {
                logConfigRoot.AppendChild(loggerNode);
            }

            return doc;
        }

        #endregion

        #region ConfigurationDataHandler implementations

        /// <summary>
        /// Called by base SaveConfiguration method to save configuration information.  Nothing is changed here,
        /// so there is nothing to save.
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
