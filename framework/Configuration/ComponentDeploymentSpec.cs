namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// The class names a component is deployed with, read from the &lt;deployment&gt; element of
    /// its configuration file.
    /// </summary>
    public class ComponentDeploymentSpec
    {
        private readonly string _implementationClass;
        private readonly string _observerClass;

        public ComponentDeploymentSpec(string componentName)
        {
            _implementationClass = RampComponentConfiguration.GetDeploymentValue(componentName, "implementationClass");
            _observerClass = RampComponentConfiguration.GetDeploymentValue(componentName, "observerClass");
        }

        /// <summary>
        /// "Namespace.Type, Assembly" of the implementation; null when not configured.
        /// </summary>
        public string ImplementationClass
        {
            get { return _implementationClass; }
        }

        /// <summary>
        /// "Namespace.Type, Assembly" of the observer; null when not configured.
        /// </summary>
        public string ObserverClass
        {
            get { return _observerClass; }
        }
    }

    /// <summary>
    /// Base of a component's configuration settings that have no typed handler.
    /// </summary>
    public class OtherComponentConfiguration
    {
        private readonly string _componentName;

        public OtherComponentConfiguration(string componentName)
        {
            _componentName = componentName;
        }

        public string ComponentName
        {
            get { return _componentName; }
        }
    }
}
