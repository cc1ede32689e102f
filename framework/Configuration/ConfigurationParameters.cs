using System.Collections.Generic;
using System.Xml.Linq;

namespace BrariVan.Core.Configuration.XML
{
    /// <summary>
    /// A named parameter of a configuration section: a &lt;parameter name="..."/&gt; element and
    /// its attributes.
    /// </summary>
    public class ConfigurationParameter
    {
        private readonly XElement _element;

        internal ConfigurationParameter(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        public string Name
        {
            get { return (string)_element.Attribute(ConfigurationXml.NameAttribute); }
        }

        /// <summary>
        /// The value of an attribute; null when the parameter does not have it.
        /// </summary>
        public string GetAttributeValue(string attributeName)
        {
            return (string)_element.Attribute(attributeName);
        }

        internal static ConfigurationParameter Create(XElement element)
        {
            if ((string)element.Attribute(ConfigurationXml.TypeAttribute) == ConfigurationXml.ListType)
            {
                return new ListConfigurationParameter(element);
            }
            return new StringConfigurationParameter(element);
        }
    }

    /// <summary>
    /// A parameter whose value is its <c>value</c> attribute.
    /// </summary>
    public class StringConfigurationParameter : ConfigurationParameter
    {
        internal StringConfigurationParameter(XElement element)
            : base(element)
        {
        }

        /// <summary>
        /// The <c>value</c> attribute; null when absent.
        /// </summary>
        public string Value
        {
            get { return GetAttributeValue(ConfigurationXml.ValueAttribute); }
        }

        /// <summary>
        /// An attribute of the parameter; null when absent.
        /// </summary>
        public ParameterAttribute GetAttribute(string attributeName)
        {
            XAttribute attribute = Element.Attribute(attributeName);
            return attribute == null ? null : new ParameterAttribute(attribute.Name.LocalName, attribute.Value);
        }
    }

    /// <summary>
    /// A parameter of <c>type="list"</c> whose values are its &lt;value&gt; children, in order.
    /// </summary>
    public class ListConfigurationParameter : ConfigurationParameter
    {
        internal ListConfigurationParameter(XElement element)
            : base(element)
        {
        }

        public IList<string> Value
        {
            get
            {
                List<string> values = new List<string>();
                foreach (XElement value in Element.Elements(ConfigurationXml.ValueElement))
                {
                    values.Add(value.Value);
                }
                return values.AsReadOnly();
            }
        }
    }

    /// <summary>
    /// One attribute of a parameter.
    /// </summary>
    public class ParameterAttribute
    {
        private readonly string _name;
        private readonly string _value;

        public ParameterAttribute(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// The parameters of a section by name, in document order.
    /// </summary>
    public class ConfigurationParametersDictionary : Dictionary<string, ConfigurationParameter>
    {
    }

    /// <summary>
    /// Element and attribute names of the configuration files.
    /// </summary>
    internal static class ConfigurationXml
    {
        internal const string DeploymentElement = "deployment";
        internal const string SectionElement = "section";
        internal const string ParameterElement = "parameter";
        internal const string ValueElement = "value";
        internal const string NameAttribute = "name";
        internal const string TypeAttribute = "type";
        internal const string ValueAttribute = "value";
        internal const string ListType = "list";
    }
}
