using System.Diagnostics;

using BrariVan.Core.Configuration;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// The debugger steps over this class's code.
    /// </summary>
    [DebuggerNonUserCode]
    public class DataAccessConfigurationManager
    {
        #region Fields

        ComponentDeploymentSpec _componentDeploymentSpec;
        OtherDataAccessConfiguration _otherDataAccessConfiguration;

        #endregion

        #region Constructors

        /// <summary>
        /// Entry point for all DataAccess configuration handlers.
        /// </summary>
        internal DataAccessConfigurationManager()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the general configuration for the DataAccess component
        /// </summary>
        public GeneralConfiguration General
        {
            // Returns a new instance on every access, and each one runs its full load again.
            get { return new GeneralConfiguration(); }
        }

        /// <summary>
        /// Gets the connection information configuration for the DataAccess component
        /// </summary>
        public ConnectionInformationConfiguration ConnectionInformationConfiguration
        {
            // Each access reloads the connections, and Connections changes made on one instance
            // are not seen by the next.
            get { return new ConnectionInformationConfiguration(); }
        }

        /// <summary>
        /// Gets the NHibernate configuration for the DataAccess component
        /// </summary>
        public NHibernateConfiguration NHibernate
        {
            // Each access creates a wrapper, but the parsed settings are static and loaded only
            // once.
            get { return new NHibernateConfiguration(); }
        }

        #endregion

        #region Virtual interface

        /// <summary>
        /// Gets the component deployment specification for the DataAccess component
        /// Creating ComponentDeploymentSpec requires loading some configuration, so by
        /// lazy creating here, we avoid loading too much configuration up front.
        /// </summary>
        public virtual ComponentDeploymentSpec DeploymentSpec
        {
            // Created lazily without a lock, so concurrent first calls may create more than one
            // instance.
            get
            {
                if (_componentDeploymentSpec == null)
                {
                    _componentDeploymentSpec = new ComponentDeploymentSpec(typeof(DataAccess).Namespace);
                }
                return _componentDeploymentSpec;
            }
        }

        /// <summary>
        /// Gets the 'other' configuration information for the DataAccess component
        /// </summary>
        public virtual OtherDataAccessConfiguration OtherConfiguration
        {
            get
            {
                if (_otherDataAccessConfiguration == null)
                {
                    _otherDataAccessConfiguration = new OtherDataAccessConfiguration();
                }
                return _otherDataAccessConfiguration;
            }
        }

        /// <summary>
        /// Saves configuration information in the in-memory configuration into the configuration file.
        /// </summary>
        /// <remarks>
        /// If the configuration file has been modified since it was last loaded, the configuration file information
        /// will be preserved except where the information differs from what was last loaded into memory.  Information
        /// in the in-memory configuration takes precedence if there are differences.
        /// </remarks>
        public void SaveConfiguration(ConfigurationSection componentRootSection)
        {
            // Delegates to the shared component save for the DataAccess namespace.
            RampComponentConfiguration.SaveComponentConfiguration(typeof(DataAccess).Namespace, componentRootSection);
        }

        #endregion
    }
}
