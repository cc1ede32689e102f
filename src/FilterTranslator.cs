/*
 * Turns a tree of FilterParameter objects into an SQL condition string. Instance builds one shared
 * translator on first use, picking a subclass named in component configuration for the configured
 * NHibernate dialect, or the plain SQLFilterTranslator when none is found or it cannot be created.
 * BuildSqlFilter switches on each parameter's Type and recurses for And, Or, Not, Multiple and
 * MultipleOr. It maps property names to columns through an optional MappedClass, quotes values
 * with EscapeLiteral and fills the templates. Comparison templates come from virtual properties
 * that subclasses may override; the logical and null-test templates are fixed constants, and any
 * failure is rethrown as a DataAccessException.
 */
namespace BrariVan.Core.DataAccess
{
    #region Imported Namespaces

    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;

    using BrariVan.Core.Configuration;
    using BrariVan.Framework.Component;
    using BrariVan.Utility.Filter;
    using BrariVan.Utility.Common;

    #endregion

    /// <summary>
    /// Holds no instance state; a subclass changes the output only by overriding the virtual
    /// template properties or BuildSqlFilter itself.
    /// </summary>
    public abstract class FilterTranslator
    {
        #region Private Static Fields

        /// <summary>
        /// Cached translator returned by Instance; while it is null, the next read of Instance runs
        /// the configuration lookup, and assigning it directly skips that lookup.
        /// </summary>
        public static FilterTranslator _instance = null;

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Gets the FilterTranslator singleton object.
        /// </summary>
        public static FilterTranslator Instance
        {
            get
            {
                // Only the first read, or a read after _instance has been set back to null, does
                // the lookup; later reads return the cached object.
                if (_instance == null)
                {
                    #region Initialize singleton instance

                    string implementer = string.Empty;

                    try
                    {
                        // An empty result covers both "nothing configured" and "configuration
                        // unreadable", because GetQueryBuilderImplementer turns every error into
                        // an empty string.
                        implementer = GetQueryBuilderImplementer();

                        if (string.IsNullOrEmpty(implementer))
                        {
                            _instance = new SQLFilterTranslator();
                        }
                        else
                        {
                            // Type.GetType returns null for a name it cannot resolve, so
                            // CreateInstance then throws and control reaches the catch; the named
                            // type needs a public parameterless constructor and must derive from
                            // FilterTranslator for the cast to succeed.
                            Type type = Type.GetType(implementer);
                            _instance = (FilterTranslator)Activator.CreateInstance(type);
                        }
                    }
                    catch (Exception)
                    {
                        // Every failure, from an unknown type name to a throwing constructor, ends
                        // with the default translator, so Instance does not return null.
                        _instance = new SQLFilterTranslator();
                    }

                    #endregion
                }

                return _instance;
            }
        }

        #endregion

        #region Private Static Properties

        /// <summary>
        /// Each virtual template property returns the matching base constant; an override must keep
        /// the same positional placeholders, {0} for the column and {1}/{2} for the literals or the
        /// second column, because BuildSqlFilter fills them by position.
        /// </summary>
        protected virtual string AllEqualTypeString
        {
            get { return AllEqualTypeSql; }
        }

        protected virtual string BetweenTypeString
        {
            get { return BetweenTypeSql; }
        }

        protected virtual string EqualTypeString
        {
            get { return EqualTypeSql; }
        }

        protected virtual string EqualPropertyTypeString
        {
            get { return EqualPropertyTypeSql; }
        }

        protected virtual string GreaterThanEqualTypeString
        {
            get { return GreaterThanEqualTypeSql; }
        }

        protected virtual string GreaterThanTypeString
        {
            get { return GreaterThanTypeSql; }
        }

        protected virtual string InTypeString
        {
            get { return InTypeSql; }
        }

        protected virtual string LessThanEqualTypeString
        {
            get { return LessThanEqualTypeSql; }
        }

        protected virtual string LessThanEqualPropertyTypeString
        {
            get { return LessThanEqualPropertyTypeSql; }
        }

        protected virtual string LikeTypeString
        {
            get { return LikeTypeSql; }
        }

        protected virtual string LessThanTypeString
        {
            get { return LessThanTypeSql; }
        }

        protected virtual string LessThanPropertyTypeString
        {
            get { return LessThanPropertyTypeSql; }
        }

        #endregion
        
        #region Public Instance Methods

        public virtual string BuildSqlFilter(FilterParameter filterParameter)
        {
            // Passing null makes GetMappedField hand back every property name unchanged, so names
            // go into the SQL exactly as the filter holds them.
            return BuildSqlFilter(filterParameter, null);
        }

        /// <summary>
        /// Translates a filter parameter into an Sql string.
        /// </summary>
        /// <param name="filtering">The BrariVan FilterParameter object to translate.</param>
        /// <returns>The Sql string result.</returns>
        public virtual string BuildSqlFilter(FilterParameter filtering, MappedClass mappedClass)
        {
            // Every branch, including the recursive calls for nested parameters, runs inside this
            // try, so a nested failure gets wrapped again at each level of recursion by the catch
            // below.
            try
            {
                #region Filtering

                // Each case casts with as, so the dispatch relies on Type matching the object's
                // class; on a mismatch the cast gives null, the member access that follows throws,
                // and the catch reports a FilterTranslationError.
                switch (filtering.Type)
                {
                    case ParameterType.AllEqual:
                        #region AllEqualParameter

                        {
                            AllEqualParameter aep = filtering as AllEqualParameter;

                            StringBuilder returnStringBuilder = new StringBuilder(OpenParenthesisString);
                            IDictionary values = aep.Values;

                            // Conditions follow the dictionary's key enumeration order; every key
                            // is cast to string and used as a property name.
                            foreach (object key in values.Keys)
                            {
                                object value = values[key];

                                string property = GetMappedField(mappedClass, (string)key);

                                // Each pair adds a condition ending in " AND "; for example
                                // {Status: Open, Site: 3} builds (("Status" = 'Open') AND ("Site"
                                // = '3') AND  before the trim.
                                returnStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, AllEqualTypeString, property, EscapeLiteral(value)));
                            }

                            /*
                             * Replace the last AND with an end parenthesis.
                             */
                            returnStringBuilder.Remove(returnStringBuilder.Length - 5, 5);
                            // The Remove just above cuts the five characters of the trailing " AND
                            // ", so the example becomes (("Status" = 'Open') AND ("Site" = '3'));
                            // an empty dictionary leaves only "(", so Remove throws and the catch
                            // reports the error.
                            returnStringBuilder.Append(CloseParenthesisString);

                            return returnStringBuilder.ToString();
                        }
                    #endregion

                    case ParameterType.And:
                        #region AndParameter

                        {
                            AndParameter ap = filtering as AndParameter;

                            // Both children are translated through the virtual method with the
                            // same mappedClass, so a subclass override also applies to nested
                            // parameters; And(Equal(A,1), IsNull(B)) gives (("A" = '1') AND ("B"
                            // IS NULL)).
                            return string.Format(CultureInfo.InvariantCulture, AndTypeSql, this.BuildSqlFilter(ap.Parameter1, mappedClass), BuildSqlFilter(ap.Parameter2, mappedClass));
                        }
                    #endregion

                    case ParameterType.Between:
                        #region BetweenParameter

                        {
                            BetweenParameter btw = filtering as BetweenParameter;

                            // Both bounds are escaped and written as quoted literals, so
                            // Between(Qty, 1, 10) yields ("Qty" BETWEEN '1' AND '10').
                            return string.Format(CultureInfo.InvariantCulture, BetweenTypeString, GetMappedField(mappedClass, btw.PropertyName), EscapeLiteral(btw.LowValue), EscapeLiteral(btw.HighValue));
                        }
                    #endregion

                    case ParameterType.Equal:
                        #region EqualParameter

                        {
                            EqualParameter ep = filtering as EqualParameter;

                            // Values are always quoted, numbers included, and a null value formats
                            // as an empty string, giving ("Col" = '').
                            return string.Format(CultureInfo.InvariantCulture, EqualTypeString, GetMappedField(mappedClass, filtering.PropertyName), EscapeLiteral(ep.Value));
                        }
                    #endregion

                    case ParameterType.EqualProperty:
                        #region EqualPropertyParameter

                        {
                            EqualPropertyParameter epp = filtering as EqualPropertyParameter;

                            // Both sides are mapped columns written as double-quoted identifiers,
                            // so no literal escaping applies and two columns of the same row are
                            // compared.
                            return string.Format(CultureInfo.InvariantCulture, EqualPropertyTypeString, GetMappedField(mappedClass, filtering.PropertyName), GetMappedField(mappedClass, epp.OtherPropertyName));
                        }
                    #endregion

                    case ParameterType.GreaterThanEqual:
                        #region GreaterThanEqualParameter

                        {
                            GreaterThanEqualParameter gtep = filtering as GreaterThanEqualParameter;

                            return string.Format(CultureInfo.InvariantCulture, GreaterThanEqualTypeString, GetMappedField(mappedClass, filtering.PropertyName), EscapeLiteral(gtep.Value));
                        }
                    #endregion

                    case ParameterType.GreaterThan:
                        #region GreaterThanParameter

                        {
                            GreaterThanParameter gtp = filtering as GreaterThanParameter;

                            return string.Format(CultureInfo.InvariantCulture, GreaterThanTypeString, GetMappedField(mappedClass, filtering.PropertyName), EscapeLiteral(gtp.Value));
                        }
                    #endregion

                    case ParameterType.In:
                        #region InParameter

                        {
                            InParameter inp = filtering as InParameter;

                            // The list opens with "(" and each value is added as its own escaped,
                            // single-quoted literal followed by a comma; this quoting is fixed
                            // here and not taken from InTypeString.
                            StringBuilder valuesStringBuilder = new StringBuilder(OpenParenthesisString);
                            
                            foreach (object value in inp.Values)
                            {
                                valuesStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "'{0}',", EscapeLiteral(value)));
                            }

                            
                            // The last character, the trailing comma, becomes ")": values 1 and 2
                            // give ('1','2'), so the result is ("Id" IN ('1','2')).
                            valuesStringBuilder.Replace(CommaDelimiter, CloseParenthesisString, valuesStringBuilder.Length - 1, 1);

                            return string.Format(CultureInfo.InvariantCulture, InTypeString, GetMappedField(mappedClass, filtering.PropertyName), valuesStringBuilder.ToString());
                        }
                    #endregion

                    case ParameterType.IsNotNull:
                        #region IsNotNullParameter

                        {
                            // The null tests take no value and use fixed constants rather than
                            // overridable template properties.
                            return string.Format(CultureInfo.InvariantCulture, IsNotNullTypeSql, GetMappedField(mappedClass, filtering.PropertyName));
                        }
                    #endregion

                    case ParameterType.IsNull:
                        #region IsNullParameter

                        {
                            return string.Format(CultureInfo.InvariantCulture, IsNullTypeSql, GetMappedField(mappedClass, filtering.PropertyName));
                        }
                    #endregion

                    case ParameterType.LessThanEqual:
                        #region LessThanEqualParameter

                        {
                            LessThanEqualParameter ltep = filtering as LessThanEqualParameter;

                            return string.Format(CultureInfo.InvariantCulture, LessThanEqualTypeString, GetMappedField(mappedClass, filtering.PropertyName), EscapeLiteral(ltep.Value));
                        }
                    #endregion

                    case ParameterType.LessThanEqualProperty:
                        #region LessThanEqualPropertyParameter

                        {
                            LessThanEqualPropertyParameter ltep = filtering as LessThanEqualPropertyParameter;

                            return string.Format(CultureInfo.InvariantCulture, LessThanEqualPropertyTypeString, GetMappedField(mappedClass, filtering.PropertyName), GetMappedField(mappedClass, ltep.OtherPropertyName));
                        }
                    #endregion

                    case ParameterType.InsensitiveLike:
                        #region InsensitiveLikeParameter

                        {
                            InsensitiveLikeParameter ilp = filtering as InsensitiveLikeParameter;

                            // Uses the same LIKE template as the Like case but adds no wildcard
                            // and does no case folding here; the value is only escaped.
                            return string.Format(CultureInfo.InvariantCulture, LikeTypeString, GetMappedField(mappedClass, ilp.PropertyName), EscapeLiteral(ilp.Value));
                        }
                    #endregion

                    case ParameterType.Like:
                        #region LikeParameter

                        {
                            LikeParameter lp = filtering as LikeParameter;

                            // The value is converted with ToString rather than through the
                            // invariant formatting in EscapeLiteral, and it is escaped only after
                            // the wildcard check.
                            string filterValue = lp.Value.ToString();

                            // A % is appended only when the value has none anywhere: "Smi" becomes
                            // 'Smi%', a prefix match, while "%mit" is left as it is.
                            if (!filterValue.Contains(WildCard))
                            {
                                filterValue += WildCard;
                            }

                            return string.Format(CultureInfo.InvariantCulture, LikeTypeString, GetMappedField(mappedClass, lp.PropertyName), EscapeLiteral(filterValue));
                        }
                    #endregion

                    case ParameterType.LessThan:
                        #region LessThanParameter

                        {
                            LessThanParameter ltp = filtering as LessThanParameter;

                            return string.Format(CultureInfo.InvariantCulture, LessThanTypeString, GetMappedField(mappedClass, filtering.PropertyName), EscapeLiteral(ltp.Value));
                        }
                    #endregion

                    case ParameterType.LessThanProperty:
                        #region LessThanPropertyParameter

                        {
                            LessThanPropertyParameter ltp = filtering as LessThanPropertyParameter;

                            return string.Format(CultureInfo.InvariantCulture, LessThanPropertyTypeString, GetMappedField(mappedClass, filtering.PropertyName), GetMappedField(mappedClass, ltp.OtherPropertyName));
                        }
                    #endregion

                    case ParameterType.Not:
                        #region NotParameter

                        {
                            NotParameter notp = filtering as NotParameter;

                            // Wraps the translated child, so Not(IsNull(B)) gives (NOT ("B" IS
                            // NULL)).
                            return string.Format(CultureInfo.InvariantCulture, NotTypeSql, BuildSqlFilter(notp.Parameter, mappedClass));
                        }
                    #endregion

                    case ParameterType.Or:
                        #region OrParameter

                        {
                            OrParameter op = filtering as OrParameter;

                            return string.Format(CultureInfo.InvariantCulture, OrTypeSql, BuildSqlFilter(op.Parameter1, mappedClass), BuildSqlFilter(op.Parameter2, mappedClass));
                        }
                    #endregion

                    case ParameterType.Sql:
                        #region SqlParameter

                        {
                            SqlParameter sqlp = filtering as SqlParameter;

                            // The Sql text goes in verbatim inside parentheses, with no property
                            // mapping and no escaping.
                            return string.Format(CultureInfo.InvariantCulture, SqlTypeSql, sqlp.Sql);
                        }
                    #endregion

                    case ParameterType.Multiple:
                        #region MultipleParameter

                        {
                            StringBuilder returnStringBuilder = new StringBuilder(OpenParenthesisString);

                            foreach (FilterParameter subFilteringParameter in filtering.Parameters)
                            {
                                returnStringBuilder.Append(BuildSqlFilter(subFilteringParameter, mappedClass));
                                // Every child is followed by " AND ", including the last one,
                                // which the trim below removes.
                                returnStringBuilder.Append(AndSql);
                            }

                            /*
                             * Replace the last AND with an end parenthesis.
                             */
                            returnStringBuilder.Remove(returnStringBuilder.Length - 5, 5);
                            // The Remove above takes off the final five-character " AND ", so two
                            // children c1 and c2 give (c1 AND c2).
                            returnStringBuilder.Append(CloseParenthesisString);

                            return returnStringBuilder.ToString();
                        }
                    #endregion

                    case ParameterType.MultipleOr:
                        #region MultipleOrParameter

                        {
                            StringBuilder returnStringBuilder = new StringBuilder(OpenParenthesisString);

                            foreach (FilterParameter subFilteringParameter in filtering.Parameters)
                            {
                                returnStringBuilder.Append(BuildSqlFilter(subFilteringParameter, mappedClass));
                                returnStringBuilder.Append(OrSql);
                            }

                            /*
                             * Replace the last OR with an end parenthesis.
                             */
                            returnStringBuilder.Remove(returnStringBuilder.Length - 4, 4);
                            // The separator " OR " is four characters, which is why this trim
                            // differs from the AND cases; changing AndSql or OrSql means changing
                            // these counts too.
                            returnStringBuilder.Append(CloseParenthesisString);

                            return returnStringBuilder.ToString();
                        }
                    #endregion

                    case ParameterType.None:
                        #region NoneParameter
                        {
                            /*
                             * No filtering.
                             */
                            
                            return "";
                        }
                    #endregion

                    // Any Type without its own case, like None, yields an empty string, which
                    // callers receive as "no filter".
                    default:
                        
                        /*
                         * No filter.
                         */
                        return "";
                }
                      
                #endregion
            }
            catch (Exception e)
            {
                // The original exception is kept as the wrapped cause and tagged
                // FilterTranslationError, so callers face one exception type for any translation
                // failure.
                throw new DataAccessException(e, DataAccessErrorCode.FilterTranslationError);
            }
        }

        #endregion

        #region Private Static Methods

        private static string GetQueryBuilderImplementer()
        {
            try
            {
                // Reads the component configuration keyed by this assembly's simple name, takes
                // the dialect from the NHibernate subsection, then resolves that dialect to a
                // translator type name.
                ConfigurationSection config =
                    RampComponentConfiguration.GetComponentConfiguration(
                        System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);

                ConfigurationSection subsection = config.GetSubsection(DataAccessConstants.NHibernateSectionName);
                string dialect = subsection.GetStringParameter(DataAccessConstants.DialectParameter).Value;
                return GetQueryBuilderImplementer(dialect);
            }
            catch (Exception)
            {
                // A missing section or parameter, or any other exception, becomes an empty string,
                // so Instance falls back to the default translator.
                return string.Empty;
            }
        }

        /// <summary>
        /// Has no error handling of its own; its only caller is the overload above, whose catch
        /// covers it, and it looks up the value by the FilterTranslator attribute name and the
        /// dialect.
        /// </summary>
        private static string GetQueryBuilderImplementer(string dialect)
        {
            ConfigurationSection config =
                RampComponentConfiguration.GetComponentConfiguration(
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);

            return config.GetAttributeValue(FilterTranslatorString, dialect);
        }

        /// <summary>
        /// Get the mapped field name.
        /// </summary>
        /// <remarks>
        /// If no mapped class is given, the property name is returned as is.
        /// </remarks>
        /// <param name="mappedClass">The mapped class used to resolve the field name.</param>
        /// <param name="propertyName">The filter property name.</param>
        /// <returns>Returns the mapped field name of the property.</returns>
        private string GetMappedField(MappedClass mappedClass, string propertyName)
        {
            if (mappedClass == null)
            {
                return propertyName;
            }

            return mappedClass.GetMappedField(propertyName);
        }

        /// <summary>
        /// Formats a value for use inside a quoted Sql string literal.
        /// </summary>
        /// <param name="value">The filter value.</param>
        /// <returns>The formatted value with embedded quotes doubled.</returns>
        private static string EscapeLiteral(object value)
        {
            // Invariant formatting keeps decimals independent of the thread culture, so 1.5 stays
            // 1.5; doubling single quotes keeps the value inside its quoted literal, so O'Brien
            // becomes O''Brien.
            string text = string.Format(CultureInfo.InvariantCulture, "{0}", value);
            return text.Replace("'", "''");
        }

        /// <summary>
        /// Protected c-tor to enforce singleton usage
        /// </summary>
        protected FilterTranslator()
        {
        }

        #endregion

        #region Private Static Fields

        /// <summary>
        /// Attribute name passed to GetAttributeValue when looking up the translator type for a
        /// dialect.
        /// </summary>
        private const string FilterTranslatorString = "FilterTranslator";

        private const string OpenParenthesisString = "(";

        private const string CloseParenthesisString = ")";

        #endregion

        #region Sql Binary Types

        #region Sql Not So Binary Types

        /// <summary>
        /// Unlike the other templates this one ends with " AND ", because the AllEqual case appends
        /// it once per key and trims the last one.
        /// </summary>
        private const string AllEqualTypeSql = "(\"{0}\" = '{1}') AND ";

        #endregion
        
        /// <summary>
        /// In these templates {0} is a column written as a double-quoted identifier and literal
        /// values sit in single quotes; the And, Or, Not and Sql templates wrap fragments that are
        /// already built.
        /// </summary>
        private const string AndTypeSql = "({0} AND {1})";

        private const string BetweenTypeSql = "(\"{0}\" BETWEEN '{1}' AND '{2}')";

        private const string EqualTypeSql = "(\"{0}\" = '{1}')";

        private const string EqualPropertyTypeSql = "(\"{0}\" = \"{1}\")";

        private const string GreaterThanEqualTypeSql= "(\"{0}\" >= '{1}')";

        private const string GreaterThanTypeSql = "(\"{0}\" > '{1}')";

        /// <summary>
        /// {1} receives the value list that the In case has already put in parentheses.
        /// </summary>
        private const string InTypeSql = "(\"{0}\" IN {1})";

        private const string IsNullTypeSql = "(\"{0}\" IS NULL)";

        private const string IsNotNullTypeSql = "(\"{0}\" IS NOT NULL)";

        private const string LessThanEqualTypeSql = "(\"{0}\" <= '{1}')";

        private const string LessThanEqualPropertyTypeSql = "(\"{0}\" <= \"{1}\")";

        private const string LikeTypeSql = "(\"{0}\" LIKE '{1}')";

        private const string LessThanTypeSql = "(\"{0}\" < '{1}')";

        private const string LessThanPropertyTypeSql = "(\"{0}\" < \"{1}\")";

        private const string NotTypeSql = "(NOT {0})";

        private const string OrTypeSql = "({0} OR {1})";

        private const string SqlTypeSql = "({0})";

        #endregion

        /// <summary>
        /// Must stay one character long, because the In case replaces exactly one trailing
        /// character and searches it for this string.
        /// </summary>
        private const string CommaDelimiter = ",";

        /// <summary>
        /// Its length, 5, is hard-coded in the AllEqual and Multiple trims, and the length of
        /// OrSql, 4, in the MultipleOr trim.
        /// </summary>
        private const string AndSql = " AND ";

        private const string OrSql = " OR ";

        /// <summary>
        /// Added by the Like case when the value has no wildcard of its own.
        /// </summary>
        private const string WildCard = "%";
    }

    #region SQLFilterTranslator

    /// <summary>
    /// Sql translation for filter parameters.
    /// </summary>
    internal class SQLFilterTranslator : FilterTranslator
    {
        /// <summary>
        /// Overrides nothing, so it produces the base SQL templates; Instance uses it whenever no
        /// configured translator can be created.
        /// </summary>
        public SQLFilterTranslator():base()
        {}
    }

    #endregion


}
