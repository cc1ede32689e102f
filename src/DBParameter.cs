/*
 * Holds one named value to pass to a query or procedure, with a direction and a size. The
 * direction defaults to In unless the three-argument constructor or the ParameterType setter
 * changes it.
 */
namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Represents a key/value pair that will be used as parameters for queries and procedures.
    /// </summary>
    public class DBParameter
    {
        #region Properties
        //
        //Private Attributes
        //
        private string _name;
        private object _value;
        private DBParameterType _parameterType = DBParameterType.In;
        /// <summary>
        /// Stays 0 unless the Size property is set, because no constructor takes a size.
        /// </summary>
        private int _size;

        #endregion Properties

        #region Methods

        public DBParameter()
        {
        }

        public DBParameter(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public DBParameter(string name, object value, DBParameterType type)
        {
            _name = name;
            _value = value;
            _parameterType = type;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public DBParameterType ParameterType
        {
            get { return _parameterType; }
            set { _parameterType = value; }
        }

        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public override string ToString()
        {
            // Concatenation turns a null Name or Value into empty text and appends the type's own
            // ToString, so ("id", 5) gives "DBParameter:id:5:DBParameterType:1:In".
            return "DBParameter:" + Name + ":" + Value + ":" + ParameterType;
        }

        #endregion Methods
    }
}
