using System;
using System.Collections.Generic;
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
    /// in <c>.remote.config</c> and <c>.default.config</c>. Parsed files are cached until saved or
    /// changed on disk; every read returns a copy of its own.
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

        private static readonly object _cacheLock = new object();
        private static readonly Dictionary<string, CachedDocument> _cache = new Dictionary<string, CachedDocument>();

        /// <summary>
        /// The component's configuration; throws ConfigurationException when its file is missing
        /// or not valid.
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
            Save(GetPath(componentName, ConfigurationExtension), componentName, componentRootSection);
        }

        /// <summary>
        /// Writes the whole document that holds the section to the component's remote file.
        /// </summary>
        public static void SaveComponentRemoteConfiguration(string componentName, ConfigurationSection componentRootSection)
        {
            Save(GetPath(componentName, RemoteConfigurationExtension), componentName, componentRootSection);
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
            if (string.IsNullOrEmpty(componentName))
            {
                throw new ArgumentException("A component name is required.", "componentName");
            }
            return Path.Combine(AppContext.BaseDirectory, componentName + extension);
        }

        private static XElement Load(string path, bool required)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Exists)
            {
                if (required)
                {
                    throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Configuration file not found: " + path);
                }
                return null;
            }
            lock (_cacheLock)
            {
                CachedDocument cached;
                if (!_cache.TryGetValue(path, out cached) || !cached.IsCurrent(file))
                {
                    XElement root;
                    try
                    {
                        root = XDocument.Load(path).Root;
                    }
                    catch (Exception exception) when (exception is XmlException || exception is IOException)
                    {
                        throw new ConfigurationException(exception, ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot read configuration file " + path + ": " + exception.Message);
                    }
                    if (root == null || root.Name.LocalName != ConfigurationXml.RootElement)
                    {
                        throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Not a configuration file: " + path);
                    }
                    cached = new CachedDocument(root, file);
                    _cache[path] = cached;
                }
                return new XElement(cached.Root);
            }
        }

        private static void Save(string path, string componentName, ConfigurationSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException("section");
            }
            XElement root = section.Element;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            root = new XElement(root);
            if (root.Attribute(ConfigurationXml.ComponentAttribute) == null)
            {
                root.SetAttributeValue(ConfigurationXml.ComponentAttribute, componentName);
            }
            lock (_cacheLock)
            {
                string temporaryPath = path + ".tmp";
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "  ", Encoding = new UTF8Encoding(false) };
                using (XmlWriter writer = XmlWriter.Create(temporaryPath, settings))
                {
                    new XDocument(root).Save(writer);
                }
                File.Move(temporaryPath, path, true);
                _cache[path] = new CachedDocument(root, new FileInfo(path));
            }
        }

        private sealed class CachedDocument
        {
            internal readonly XElement Root;
            private readonly DateTime _lastWriteTimeUtc;
            private readonly long _length;

            internal CachedDocument(XElement root, FileInfo file)
            {
                Root = root;
                _lastWriteTimeUtc = file.LastWriteTimeUtc;
                _length = file.Length;
            }

            internal bool IsCurrent(FileInfo file)
            {
                return file.LastWriteTimeUtc == _lastWriteTimeUtc && file.Length == _length;
            }
        }
    }
}
