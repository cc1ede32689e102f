using NHibernate.Type;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Represents a set of parameters that will be used in a SQL or HQL query.
    /// </summary>
    public class NamedParameter
    {
        private string _name;
        private object _value;
        /// <summary>
        /// Optional. When left null, only a name and value are carried, and any type has to be
        /// decided elsewhere.
        /// </summary>
        private IType _providerType;


        /// <summary>
        /// Creates a instance of NamedParameter.
        /// </summary>
        public NamedParameter()
        {
        }


        /// <summary>
        /// Creates a instance of NamedParameter.
        /// </summary>
        /// <param name="name"> the parameter name.</param>
        /// <param name="value"> the parameter value.</param>
        public NamedParameter(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }


        /// <summary>
        /// Creates a instance of NamedParameter.
        /// </summary>
        /// <param name="name"> the parameter name.</param>
        /// <param name="value"> the parameter value.</param>
        /// <param name="providerType"> the parameter type</param>
        public NamedParameter(string name, object value, IType providerType)
        {
            this.Name = name;
            this.Value = value;
            this.ProviderType = providerType;
        }


        /// <summary>
        /// Get/set the parameter name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        /// <summary>
        /// Get/set the parameter value.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }


        /// <summary>
        /// Get/set the parameter type.
        /// </summary>
        public IType ProviderType
        {
            get { return _providerType; }
            set { _providerType = value; }
        }


        /// <summary>
        /// Converts the value of the current <see cref="NamedParameter"/> object to its equivalent string representation.
        /// </summary>
        /// <returns> The string representation of the value of this instance. </returns>
        public override string ToString()
        {
            // ProviderType is not included. A null value prints as an empty segment, for example
            // "NamedParameter:id:".
            return "NamedParameter:" + this.Name + ":" + this.Value;
        }
    }
}
