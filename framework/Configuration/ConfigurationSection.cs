using System.Linq;
using System.Xml.Linq;

using BrariVan.Core.Configuration.XML;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A section of a component's configuration: the file's root element or a nested
    /// &lt;section name="..."&gt;. Subsections are views of the same document, so a change made
    /// through one is saved with its root.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly XElement _element;

        internal ConfigurationSection(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>
        /// The named subsection; null when missing.
        /// </summary>
        public ConfigurationSection GetSubsection(string name)
        {
            XElement section = _element.Elements(ConfigurationXml.SectionElement)
                .FirstOrDefault(e => (string)e.Attribute(ConfigurationXml.NameAttribute) == name);
            return section == null ? null : new ConfigurationSection(section);
        }

        /// <summary>
        /// This section's own parameters by name, in document order; the first of two with one
        /// name wins.
        /// </summary>
        public ConfigurationParametersDictionary GetParameters()
        {
            ConfigurationParametersDictionary parameters = new ConfigurationParametersDictionary();
            foreach (XElement element in _element.Elements(ConfigurationXml.ParameterElement))
            {
                string name = (string)element.Attribute(ConfigurationXml.NameAttribute);
                if (name != null && !parameters.ContainsKey(name))
                {
                    parameters.Add(name, ConfigurationParameter.Create(element));
                }
            }
            return parameters;
        }

        /// <summary>
        /// The named parameter; null when missing.
        /// </summary>
        public ConfigurationParameter GetParameter(string name)
        {
            XElement element = FindParameter(name);
            return element == null ? null : ConfigurationParameter.Create(element);
        }

        /// <summary>
        /// The named parameter if it is a string parameter; null otherwise.
        /// </summary>
        public StringConfigurationParameter GetStringParameter(string name)
        {
            return GetParameter(name) as StringConfigurationParameter;
        }

        /// <summary>
        /// An attribute of a parameter; null when either is missing.
        /// </summary>
        public string GetAttributeValue(string parameterName, string attributeName)
        {
            XElement element = FindParameter(parameterName);
            return element == null ? null : (string)element.Attribute(attributeName);
        }

        /// <summary>
        /// Sets an attribute of a parameter, adding the parameter when missing; a null value
        /// removes the attribute.
        /// </summary>
        public void SetParameterAttributeValue(string parameterName, string attributeName, string value)
        {
            XElement element = FindParameter(parameterName);
            if (element == null)
            {
                element = new XElement(ConfigurationXml.ParameterElement, new XAttribute(ConfigurationXml.NameAttribute, parameterName));
                XElement lastParameter = _element.Elements(ConfigurationXml.ParameterElement).LastOrDefault();
                if (lastParameter != null)
                {
                    lastParameter.AddAfterSelf(element);
                }
                else
                {
                    _element.AddFirst(element);
                }
            }
            element.SetAttributeValue(attributeName, value);
        }

        private XElement FindParameter(string name)
        {
            return _element.Elements(ConfigurationXml.ParameterElement)
                .FirstOrDefault(e => (string)e.Attribute(ConfigurationXml.NameAttribute) == name);
        }
    }
}
