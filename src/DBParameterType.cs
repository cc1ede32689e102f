using System;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Represents a type for a DBParameter.
    /// </summary>
    /// <seealso cref="DBParameter"/>
    public class DBParameterType
    {
        #region Constants

        /// <summary>
        /// Signifies an input parameter.
        /// </summary>
        public static DBParameterType In=new DBParameterType(1, "In");
        /// <summary>
        /// Signifies an output parameter.
        /// </summary>
        public static DBParameterType Out=new DBParameterType(2, "Out");
        /// <summary>
        /// Signifies both an input and output parameter.
        /// </summary>
        public static DBParameterType InOut=new DBParameterType(3, "InOut");
        /// <summary>
        /// Signifies the return parameter.
        /// </summary>
        public static DBParameterType Return = new DBParameterType(4, "Return");

        #endregion Constants

        #region Properties
        //
        //Private Attributes
        //
        private int _index;
        /// <summary>
        /// These instances are shared statics, so the public setters on Index and Name change them
        /// for every parameter that refers to them.
        /// </summary>
        private string _name;

        /// <summary>
        /// Represents a type for a DBParameter.
        /// </summary>
        /// <seealso cref="DBParameter"/>
        private DBParameterType(int index, string name)
        {
            // Private, so only the four static instances exist; compare them by reference or by
            // Index.
            _index = index;
            _name = name;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Values run from 1 (In) to 4 (Return).
        /// </summary>
        public int Index
        {
            set { _index = value; }
            get { return _index; }
        }

        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }

        /// <summary>
        /// For example, Out gives "DBParameterType:2:Out".
        /// </summary>
        public override string ToString()
        {
            return "DBParameterType:" + Index + ":" + Name;
        }

        #endregion Methods
    }
}
