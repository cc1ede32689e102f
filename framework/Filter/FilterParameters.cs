/*
 * Models a filter as a tree of condition objects that the data-access code passes, one top-level
 * FilterParameter at a time and with the type's mapped class, to FilterTranslator.BuildSqlFilter.
 * Every node carries a ParameterType tag, so consumers can switch on Type instead of testing
 * classes. Leaf nodes name a property and compare it with a value, another property, a range, a
 * list or null. Combining nodes (And, Or, Not, Multiple, MultipleOr) and Sql pass a null property
 * name and hold their children in their own properties. Fields are set once in constructors and
 * only read afterwards.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrariVan.Utility.Filter
{
    /// <summary>
    /// The kind of a filter parameter.
    /// </summary>
    public enum ParameterType
    {
        /// <summary>
        /// None is the enum's default value (0), and no class in this file passes it to the base
        /// constructor; the other members take the following ordinals in declaration order, so
        /// inserting a member shifts the numbers of those after it.
        /// </summary>
        None,
        AllEqual,
        And,
        Between,
        Equal,
        EqualProperty,
        GreaterThanEqual,
        GreaterThan,
        In,
        IsNotNull,
        IsNull,
        LessThanEqual,
        /// <summary>
        /// The property-to-property kinds are EqualProperty, LessThanEqualProperty and
        /// LessThanProperty only; there is no greater-than kind among them.
        /// </summary>
        LessThanEqualProperty,
        InsensitiveLike,
        Like,
        LessThan,
        LessThanProperty,
        Not,
        Or,
        Sql,
        /// <summary>
        /// Multiple and MultipleOr are the only kinds whose children come through Parameters; And,
        /// Or and Not keep theirs in dedicated properties.
        /// </summary>
        Multiple,
        MultipleOr
    }

    /// <summary>
    /// One condition of a filter on a persistent type's properties.
    /// </summary>
    public abstract class FilterParameter
    {
        /// <summary>
        /// One zero-length array shared by every instance that does not override Parameters; seen
        /// through IList&lt;FilterParameter&gt; it is read-only, so Add on it throws
        /// NotSupportedException instead of leaking items between instances.
        /// </summary>
        private static readonly FilterParameter[] _noParameters = new FilterParameter[0];

        private readonly ParameterType _type;
        private readonly string _propertyName;

        /// <summary>
        /// Each concrete class in this file passes one fixed ParameterType, so Type identifies the
        /// class without a type test.
        /// </summary>
        protected FilterParameter(ParameterType type, string propertyName)
        {
            _type = type;
            _propertyName = propertyName;
        }

        public ParameterType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// The property the condition is on; null for conditions that combine others.
        /// </summary>
        public string PropertyName
        {
            get { return _propertyName; }
        }

        /// <summary>
        /// The conditions that a Multiple or MultipleOr parameter combines; empty otherwise.
        /// </summary>
        public virtual IList<FilterParameter> Parameters
        {
            // And, Or and Not do not override this, so their children are not listed here and code
            // walking the tree must also read their own child properties.
            get { return _noParameters; }
        }
    }

    /// <summary>
    /// A comparison of a property with a value.
    /// </summary>
    public abstract class ValueFilterParameter : FilterParameter
    {
        /// <summary>
        /// The value is kept as given, null included, with no check against the property's type.
        /// </summary>
        private readonly object _value;

        protected ValueFilterParameter(ParameterType type, string propertyName, object value)
            : base(type, propertyName)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// A comparison of a property with another property.
    /// </summary>
    public abstract class PropertyFilterParameter : FilterParameter
    {
        /// <summary>
        /// A second property name used in place of a value; nothing here checks that either name
        /// exists.
        /// </summary>
        private readonly string _otherPropertyName;

        protected PropertyFilterParameter(ParameterType type, string propertyName, string otherPropertyName)
            : base(type, propertyName)
        {
            _otherPropertyName = otherPropertyName;
        }

        public string OtherPropertyName
        {
            get { return _otherPropertyName; }
        }
    }

    /// <summary>
    /// Each property (key) equals its value.
    /// </summary>
    public class AllEqualParameter : FilterParameter
    {
        /// <summary>
        /// Keeps the caller's dictionary itself, not a copy, so entries added or removed later
        /// change this condition.
        /// </summary>
        private readonly IDictionary _values;

        public AllEqualParameter(IDictionary values)
            : base(ParameterType.AllEqual, null)
        {
            _values = values;
        }

        /// <summary>
        /// Property names (strings) to their values.
        /// </summary>
        public IDictionary Values
        {
            get { return _values; }
        }
    }

    /// <summary>
    /// Two conditions combined.
    /// </summary>
    public abstract class BinaryFilterParameter : FilterParameter
    {
        private readonly FilterParameter _parameter1;
        private readonly FilterParameter _parameter2;

        /// <summary>
        /// Binary conditions have no property of their own, hence the null name passed to the base.
        /// </summary>
        protected BinaryFilterParameter(ParameterType type, FilterParameter parameter1, FilterParameter parameter2)
            : base(type, null)
        {
            _parameter1 = parameter1;
            _parameter2 = parameter2;
        }

        public FilterParameter Parameter1
        {
            get { return _parameter1; }
        }

        public FilterParameter Parameter2
        {
            get { return _parameter2; }
        }
    }

    public class AndParameter : BinaryFilterParameter
    {
        public AndParameter(FilterParameter parameter1, FilterParameter parameter2)
            : base(ParameterType.And, parameter1, parameter2)
        {
        }
    }

    public class OrParameter : BinaryFilterParameter
    {
        public OrParameter(FilterParameter parameter1, FilterParameter parameter2)
            : base(ParameterType.Or, parameter1, parameter2)
        {
        }
    }

    public class NotParameter : FilterParameter
    {
        private readonly FilterParameter _parameter;

        public NotParameter(FilterParameter parameter)
            : base(ParameterType.Not, null)
        {
            // The negated condition is reached only through Parameter; Parameters stays empty for
            // a NotParameter.
            _parameter = parameter;
        }

        public FilterParameter Parameter
        {
            get { return _parameter; }
        }
    }

    public class BetweenParameter : FilterParameter
    {
        private readonly object _lowValue;
        private readonly object _highValue;

        /// <summary>
        /// Both bounds are stored as given, in the order passed; the constructor neither compares
        /// nor swaps them.
        /// </summary>
        public BetweenParameter(string propertyName, object lowValue, object highValue)
            : base(ParameterType.Between, propertyName)
        {
            _lowValue = lowValue;
            _highValue = highValue;
        }

        public object LowValue
        {
            get { return _lowValue; }
        }

        public object HighValue
        {
            get { return _highValue; }
        }
    }

    public class EqualParameter : ValueFilterParameter
    {
        public EqualParameter(string propertyName, object value)
            : base(ParameterType.Equal, propertyName, value)
        {
        }
    }

    public class GreaterThanEqualParameter : ValueFilterParameter
    {
        public GreaterThanEqualParameter(string propertyName, object value)
            : base(ParameterType.GreaterThanEqual, propertyName, value)
        {
        }
    }

    public class GreaterThanParameter : ValueFilterParameter
    {
        public GreaterThanParameter(string propertyName, object value)
            : base(ParameterType.GreaterThan, propertyName, value)
        {
        }
    }

    public class LessThanEqualParameter : ValueFilterParameter
    {
        public LessThanEqualParameter(string propertyName, object value)
            : base(ParameterType.LessThanEqual, propertyName, value)
        {
        }
    }

    public class LessThanParameter : ValueFilterParameter
    {
        public LessThanParameter(string propertyName, object value)
            : base(ParameterType.LessThan, propertyName, value)
        {
        }
    }

    /// <summary>
    /// A LIKE pattern; '%' is appended when the value has none.
    /// </summary>
    public class LikeParameter : ValueFilterParameter
    {
        public LikeParameter(string propertyName, object value)
            : base(ParameterType.Like, propertyName, value)
        {
        }
    }

    /// <summary>
    /// A LIKE pattern used as given.
    /// </summary>
    public class InsensitiveLikeParameter : ValueFilterParameter
    {
        public InsensitiveLikeParameter(string propertyName, object value)
            : base(ParameterType.InsensitiveLike, propertyName, value)
        {
        }
    }

    public class InParameter : FilterParameter
    {
        private readonly IList _values;

        /// <summary>
        /// As with AllEqualParameter, the list is kept by reference: a later change to it changes
        /// the condition, and an empty list is stored as is.
        /// </summary>
        public InParameter(string propertyName, IList values)
            : base(ParameterType.In, propertyName)
        {
            _values = values;
        }

        public IList Values
        {
            get { return _values; }
        }
    }

    public class IsNullParameter : FilterParameter
    {
        /// <summary>
        /// Null tests carry only a property name and no value.
        /// </summary>
        public IsNullParameter(string propertyName)
            : base(ParameterType.IsNull, propertyName)
        {
        }
    }

    public class IsNotNullParameter : FilterParameter
    {
        public IsNotNullParameter(string propertyName)
            : base(ParameterType.IsNotNull, propertyName)
        {
        }
    }

    public class EqualPropertyParameter : PropertyFilterParameter
    {
        public EqualPropertyParameter(string propertyName, string otherPropertyName)
            : base(ParameterType.EqualProperty, propertyName, otherPropertyName)
        {
        }
    }

    public class LessThanEqualPropertyParameter : PropertyFilterParameter
    {
        public LessThanEqualPropertyParameter(string propertyName, string otherPropertyName)
            : base(ParameterType.LessThanEqualProperty, propertyName, otherPropertyName)
        {
        }
    }

    public class LessThanPropertyParameter : PropertyFilterParameter
    {
        public LessThanPropertyParameter(string propertyName, string otherPropertyName)
            : base(ParameterType.LessThanProperty, propertyName, otherPropertyName)
        {
        }
    }

    /// <summary>
    /// A condition written in SQL, used as given.
    /// </summary>
    public class SqlParameter : FilterParameter
    {
        private readonly string _sql;

        /// <summary>
        /// The text is stored unchanged, with no property name, so this class does not tie it to
        /// the type's mapping.
        /// </summary>
        public SqlParameter(string sql)
            : base(ParameterType.Sql, null)
        {
            _sql = sql;
        }

        public string Sql
        {
            get { return _sql; }
        }
    }

    /// <summary>
    /// Several conditions that all hold.
    /// </summary>
    public class MultipleParameter : FilterParameter
    {
        private readonly IList<FilterParameter> _parameters;

        /// <summary>
        /// With params, calling with no arguments gives an empty child list, while passing a null
        /// array makes the List&lt;T&gt; copy throw ArgumentNullException.
        /// </summary>
        public MultipleParameter(params FilterParameter[] parameters)
            : this(ParameterType.Multiple, parameters)
        {
        }

        /// <summary>
        /// Lets a subclass reuse the child list with another tag; MultipleOrParameter passes
        /// MultipleOr.
        /// </summary>
        protected MultipleParameter(ParameterType type, IEnumerable<FilterParameter> parameters)
            : base(type, null)
        {
            // Copies the children into a new list and wraps it read-only, so changing the caller's
            // array later has no effect and readers of Parameters cannot add or remove children.
            _parameters = new List<FilterParameter>(parameters).AsReadOnly();
        }

        public override IList<FilterParameter> Parameters
        {
            get { return _parameters; }
        }
    }

    /// <summary>
    /// Several conditions of which one holds.
    /// </summary>
    public class MultipleOrParameter : MultipleParameter
    {
        /// <summary>
        /// Differs from MultipleParameter only in its Type, so code that walks Parameters must
        /// check Type to tell all-of from any-of.
        /// </summary>
        public MultipleOrParameter(params FilterParameter[] parameters)
            : base(ParameterType.MultipleOr, parameters)
        {
        }
    }
}
