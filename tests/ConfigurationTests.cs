/*
 * Tests of the DataAccess configuration as DataAccess.ConfigurationManager and the DataAccess
 * section properties read it from the config file beside the tests. A test that changes the file
 * does so inside a try block, and its finally saves back the section it read at the start. A
 * section read from DataAccess is a copy, so that saved original restores the file for the tests
 * that follow, which AssemblyInfo keeps from running in parallel. One test also rewrites the file
 * on disk and clears NHibernateConfiguration's private static cache by reflection, so the next
 * read goes back to the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using BrariVan.Core.Configuration;
using BrariVan.Utility.Encryption;
using Xunit;

namespace BrariVan.Core.DataAccess.Tests
{
    /// <summary>
    /// The DataAccess configuration, read from BrariVan.Core.DataAccess.config beside the tests.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void GeneralConfigurationReadsSettingsAndBothPoolsWithDefaults()
        {
            // Absent pool attributes take their defaults: blockMode "Blocking", connectionTimeoutInterval "-1".
            GeneralConfiguration general = DataAccess.ConfigurationManager.General;

            Assert.Equal("BrariVan.Core.DataAccess.Tests", general.Assemblies);
            Assert.Equal(30, general.DefaultCommandTimeout);
            Assert.Equal(3, general.SQLInClauseBatchSize);
            Assert.True(general.EnableSecurityCredentials);
            Assert.False(general.AlwaysSetSecurityContext);
            Assert.Equal("BrariVanTest", general.DsnName);
            // DsnAttributes keeps the NUL-separated key=value pairs as one string ending in a
            // double NUL, and the test compares it whole.
            Assert.Equal("DSN=BrariVanTest\0Description=BrariVan test DSN\0SERVER=127.0.0.1\0DATABASE=BrariVanTest\0\0", general.DsnAttributes);

            const string connectionString = "Server=127.0.0.1;User ID=brarivan;Password=brarivan;Initial Catalog=BrariVanTest;";
            DBSessionPoolConfiguration pool = general.DefaultDBSessionPool;
            // Each pool is compared as one array in the order name, connection string, timeout
            // interval, capacity, block mode, so a mismatch shows all five values together;
            // Default's block mode and System's timeout interval equal the defaults named above.
            Assert.Equal(new[] { "Default", connectionString, "1000", "5", "Blocking" },
                new[] { pool.Name, pool.ConnectionString, pool.ConnectionTimeoutInterval, pool.ConnectionPoolCapacity, pool.BlockMode });
            pool = general.SystemDBSessionPool;
            Assert.Equal(new[] { "System", connectionString, "-1", "2", "NonBlocking" },
                new[] { pool.Name, pool.ConnectionString, pool.ConnectionTimeoutInterval, pool.ConnectionPoolCapacity, pool.BlockMode });

            // A value that is not a boolean keeps security credentials on.
            ConfigurationSection original = DataAccess.Configuration;
            try
            {
                // Reading DataAccess.Configuration again gives a second copy, so changing it
                // leaves original as it was for the restore in finally.
                ConfigurationSection changed = DataAccess.Configuration;
                changed.SetParameterAttributeValue("enableSecurityCredentials", "value", "yes");
                DataAccess.SaveConfiguration(changed);
                // The value was already true before the change, so this shows only that an
                // unparsable value does not turn the setting off.
                Assert.True(DataAccess.ConfigurationManager.General.EnableSecurityCredentials);
            }
            finally
            {
                // Saving the copy taken before the change puts the file back for the tests that
                // follow, even if an assertion failed.
                DataAccess.SaveConfiguration(original);
            }
        }

        [Fact]
        public void ConnectionPasswordIsStoredEncryptedAndSavedBack()
        {
            ConfigurationSection original = DataAccess.Configuration;
            try
            {
                // The raw attribute differs from the plain password but decrypts to it with
                // ComponentEncryption, so the file holds only the encrypted form.
                string stored = original.GetSubsection("DatabaseConnections").GetAttributeValue("Default", "password");
                Assert.NotEqual("brarivan", stored);
                Assert.Equal("brarivan", ComponentEncryption.DecryptData(stored));

                ConnectionInformationConfiguration connections = DataAccess.ConfigurationManager.ConnectionInformationConfiguration;
                Assert.Equal("brarivan", connections.Default.Password);
                connections.Default.Password = "changed";
                connections.SaveConfiguration();
                // Nothing is written until the connections are flagged as changed.
                Assert.Equal("brarivan", DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.Password);

                // Assigning Connections to itself is what flags them as changed, so this
                // SaveConfiguration writes the new password.
                connections.Connections = connections.Connections;
                connections.SaveConfiguration();

                // Read straight from the section, the new password is stored encrypted as well,
                // not as plain text.
                stored = DataAccess.Configuration.GetSubsection("DatabaseConnections").GetAttributeValue("Default", "password");
                Assert.NotEqual("changed", stored);
                Assert.Equal("changed", ComponentEncryption.DecryptData(stored));
                ConnectionInformationConfiguration reread = DataAccess.ConfigurationManager.ConnectionInformationConfiguration;
                Assert.Equal("changed", reread.Default.Password);
                // Only the Default password changed: System keeps its old password and Default
                // keeps its database name.
                Assert.Equal("brarivan", reread.System.Password);
                Assert.Equal("BrariVanTest", reread.Default.Database);
                // The deployment settings are kept when the file is written back.
                Assert.Equal("BrariVan.Core.DataAccess.DataAccessSecureDelegator, BrariVan.Core.DataAccess",
                    new ComponentDeploymentSpec("BrariVan.Core.DataAccess").ImplementationClass);
            }
            finally
            {
                // Saving the original section undoes the password change; the check after finally
                // confirms that the restore reached the file.
                DataAccess.SaveConfiguration(original);
            }
            Assert.Equal("brarivan", DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.Password);
        }

        [Fact]
        public void NHibernateConfigurationReadsSettingsAndBuildsLoggingDocument()
        {
            // A load that fails on a missing section leaves nothing behind, so the next one reads the settings.
            string path = Path.Combine(AppContext.BaseDirectory, "BrariVan.Core.DataAccess.config");
            string file = File.ReadAllText(path);
            // Clearing the private static _configurationDictionary drops any NHibernate settings
            // cached by an earlier test, so the next access reads the file on disk.
            typeof(NHibernateConfiguration).GetField("_configurationDictionary", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            try
            {
                // Renaming the NHibernate section leaves the file without one, so reading
                // NHibernate throws DataAccessException with NoProviderConfigurationInformation.
                File.WriteAllText(path, file.Replace("<section name=\"NHibernate\">", "<section name=\"Other\">"));
                DataAccessException missing = Assert.Throws<DataAccessException>(() => DataAccess.ConfigurationManager.NHibernate);
                Assert.Equal(DataAccessErrorCode.NoProviderConfigurationInformation, missing.ErrorCode);
            }
            finally
            {
                // The original text goes back even if the assertions fail, because every test
                // reads this same file.
                File.WriteAllText(path, file);
            }

            NHibernateConfiguration nhibernate = DataAccess.ConfigurationManager.NHibernate;

            Assert.Equal("BrariVan.Stubs.SqlServer.MsSqlStandInDialect, BrariVan.Stubs.SqlServer", nhibernate.Dialect);
            // IsSQLServerDialect holds for this dialect name even though the class derives from
            // MySQL57Dialect.
            Assert.True(nhibernate.IsSQLServerDialect);
            Assert.Equal("NHibernate.Driver.MySqlConnector.MySqlConnectorDriver, NHibernate.Driver.MySqlConnector", nhibernate.DriverClass);
            Assert.Equal("NHibernate.Connection.DriverConnectionProvider", nhibernate.ConnectionProvider);
            Assert.Equal("BrariVan.Core.DataAccess.ProviderInterceptor, BrariVan.Core.DataAccess", nhibernate.InterceptorClass);
            Assert.Equal("NHibernate.Cache.HashtableCacheProvider, NHibernate", nhibernate.CacheProvider);
            Assert.Equal(300, nhibernate.CacheExpiration);
            Assert.False(nhibernate.ShowSQL);
            Assert.True(nhibernate.UseProxyValidator);
            Assert.False(nhibernate.GenerateStatistics);

            // LoggingConfiguration is the log4net settings as an XmlDocument; comparing OuterXml
            // checks the whole element, attribute order and spacing included.
            XmlDocument logging = nhibernate.LoggingConfiguration;
            Assert.NotNull(logging);
            Assert.Equal(
                "<log4net><appender name=\"rootAppender\" type=\"log4net.Appender.ConsoleAppender\">" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%d [%t] %l - %m%n\" /></layout></appender>" +
                "<root><level value=\"WARN\" /><appender-ref ref=\"rootAppender\" /></root></log4net>",
                logging.OuterXml);
        }

        [Fact]
        public void RemoteAndDefaultSectionsAreReadAndRemoteIsSaved()
        {
            // ConfigurationDefault holds the default values, which differ from the test file's:
            // sqlInClauseBatchSize is 500 here against 3 in General, and the Default pool's
            // capacity is 10 against 5.
            Assert.Equal("500", DataAccess.ConfigurationDefault.GetStringParameter("sqlInClauseBatchSize").Value);
            Assert.Equal("10", DataAccess.ConfigurationDefault.GetSubsection("dbSessionPools").GetAttributeValue("Default", "connectionPoolCapacity"));

            ConfigurationSection original = DataAccess.RemoteConfiguration;
            try
            {
                Assert.Equal("localhost", original.GetStringParameter("serviceHost").Value);
                // A second read gives a separate copy to change, and original is kept to restore
                // in finally.
                ConfigurationSection remote = DataAccess.RemoteConfiguration;
                remote.SetParameterAttributeValue("serviceHost", "value", "remote-host");
                remote.SetParameterAttributeValue("timeout", "value", "15");
                // A section read earlier is a copy; only saving changes what is read next.
                Assert.Equal("localhost", DataAccess.RemoteConfiguration.GetStringParameter("serviceHost").Value);

                // Only after SaveRemoteConfiguration does a fresh read see both changes.
                DataAccess.SaveRemoteConfiguration(remote);

                ConfigurationSection reread = DataAccess.RemoteConfiguration;
                // After the save the remote section has exactly these three parameters, in this
                // order.
                Assert.Equal(new[] { "serviceHost", "servicePort", "timeout" }, reread.GetParameters().Keys.ToArray());
                Assert.Equal("remote-host", reread.GetStringParameter("serviceHost").Value);
                Assert.Equal("15", reread.GetStringParameter("timeout").Value);
                // The remote parameters live in their own section: the main DataAccess section has
                // no serviceHost, so GetStringParameter returns null there.
                Assert.Null(DataAccess.Configuration.GetStringParameter("serviceHost"));
            }
            finally
            {
                // Restores the remote section as it was first read, so later tests see serviceHost
                // as before.
                DataAccess.SaveRemoteConfiguration(original);
            }
        }
    }
}
