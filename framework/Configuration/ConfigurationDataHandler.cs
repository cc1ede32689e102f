using System.Collections.Generic;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Base of a component's typed configuration. A subclass reads ComponentRootSection, flags
    /// what it changes, and writes the changes in SaveChangesCore.
    /// </summary>
    public abstract class ConfigurationDataHandler
    {
        private readonly string _componentName;
        private readonly ConfigurationSection _componentRootSection;
        private readonly ConfigurationUpdateFlagCollection _configurationUpdateFlags = new ConfigurationUpdateFlagCollection();

        protected ConfigurationDataHandler(string componentName)
        {
            _componentName = componentName;
            _componentRootSection = RampComponentConfiguration.GetComponentConfiguration(componentName);
        }

        /// <summary>
        /// The component's configuration as read when this handler was created.
        /// </summary>
        protected ConfigurationSection ComponentRootSection
        {
            get { return _componentRootSection; }
        }

        /// <summary>
        /// Which parts have changed, by name; false for a name never set.
        /// </summary>
        protected ConfigurationUpdateFlagCollection ConfigurationUpdateFlags
        {
            get { return _configurationUpdateFlags; }
        }

        /// <summary>
        /// Reads the latest saved configuration, lets SaveChangesCore write this handler's changes
        /// into it, saves it and clears the flags.
        /// </summary>
        public void SaveConfiguration()
        {
            ConfigurationSection latestComponentRootSection = RampComponentConfiguration.GetComponentConfiguration(_componentName);
            SaveChangesCore(latestComponentRootSection);
            RampComponentConfiguration.SaveComponentConfiguration(_componentName, latestComponentRootSection);
            _configurationUpdateFlags.Clear();
        }

        /// <summary>
        /// Writes this handler's changes into the latest configuration before it is saved.
        /// </summary>
        protected abstract void SaveChangesCore(ConfigurationSection latestComponentRootSection);

        public abstract ConfigurationDataHandler GetDefaultValues();
    }

    /// <summary>
    /// Change flags by name; a name never set reads false.
    /// </summary>
    public class ConfigurationUpdateFlagCollection
    {
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();

        public bool this[string name]
        {
            get
            {
                bool flag;
                return _flags.TryGetValue(name, out flag) && flag;
            }
            set { _flags[name] = value; }
        }

        internal void Clear()
        {
            _flags.Clear();
        }
    }
}
