using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using BrariVan.Core.Configuration.XML;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Reads and saves component configuration files. Each component has one XML file beside
    /// the running program, <c>&lt;componentName&gt;.config</c>, with its remote and default forms
    /// in <c>.remote.config</c> and <c>.default.config</c>. Every read loads the file.
    /// </summary>
    public static class RampComponentConfiguration
    {
        /// <summary>
        /// The component whose file holds the process-wide deployment settings.
        /// </summary>
        internal const string DeploymentComponentName = "BrariVan.Core.DataAccess";

        private const string ConfigurationExtension = ".config";
        private const string RemoteConfigurationExtension = ".remote.config";
        private const string DefaultConfigurationExtension = ".default.config";

        /// <summary>
        /// The component's configuration; throws ConfigurationException when its file is missing.
        /// </summary>
        public static ConfigurationSection GetComponentConfiguration(string componentName)
        {
            XElement root = Load(GetPath(componentName, ConfigurationExtension), true);
            return new ConfigurationSection(root);
        }

        /// <summary>
        /// The component's remote configuration; null when it has no remote file.
        /// </summary>
        public static ConfigurationSection GetComponentRemoteConfiguration(string componentName)
        {
            XElement root = Load(GetPath(componentName, RemoteConfigurationExtension), false);
            return root == null ? null : new ConfigurationSection(root);
        }

        /// <summary>
        /// The component's default configuration; null when it has no default file.
        /// </summary>
        public static ConfigurationSection GetComponentConfigurationDefault(string componentName)
        {
            XElement root = Load(GetPath(componentName, DefaultConfigurationExtension), false);
            return root == null ? null : new ConfigurationSection(root);
        }

        /// <summary>
        /// Writes the whole document that holds the section to the component's file.
        /// </summary>
        public static void SaveComponentConfiguration(string componentName, ConfigurationSection componentRootSection)
        {
            Save(GetPath(componentName, ConfigurationExtension), componentRootSection);
        }

        /// <summary>
        /// Writes the whole document that holds the section to the component's remote file.
        /// </summary>
        public static void SaveComponentRemoteConfiguration(string componentName, ConfigurationSection componentRootSection)
        {
            Save(GetPath(componentName, RemoteConfigurationExtension), componentRootSection);
        }

        /// <summary>
        /// Whether this process is a client of a remote service (deployment setting
        /// <c>isRemoteServiceClient</c>; false when absent).
        /// </summary>
        public static bool IsRemoteServiceClient
        {
            get { return GetDeploymentFlag(DeploymentComponentName, "isRemoteServiceClient"); }
        }

        /// <summary>
        /// An attribute of the &lt;deployment&gt; element of a component's file; null when the file,
        /// the element or the attribute is missing.
        /// </summary>
        internal static string GetDeploymentValue(string componentName, string attributeName)
        {
            XElement root = Load(GetPath(componentName, ConfigurationExtension), false);
            if (root == null)
            {
                return null;
            }
            XElement deployment = root.Element(ConfigurationXml.DeploymentElement);
            return deployment == null ? null : (string)deployment.Attribute(attributeName);
        }

        internal static bool GetDeploymentFlag(string componentName, string attributeName)
        {
            bool flag;
            return bool.TryParse(GetDeploymentValue(componentName, attributeName), out flag) && flag;
        }

        private static string GetPath(string componentName, string extension)
        {
            return Path.Combine(AppContext.BaseDirectory, componentName + extension);
        }

        private static XElement Load(string path, bool required)
        {
            if (!File.Exists(path))
            {
                if (required)
                {
                    throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Configuration file not found: " + path);
                }
                return null;
            }
            return XDocument.Load(path).Root;
        }

        private static void Save(string path, ConfigurationSection section)
        {
            XElement root = section.Element;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                root.Save(writer);
            }
        }
    }
}
