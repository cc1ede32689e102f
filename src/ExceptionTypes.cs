using System;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// Error of some nature related to the database itself.
  /// </summary>
  [Serializable]
  public class DBSessionException : DataAccessException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the DBSessionException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the DBSessionException class.
    /// </summary>
    public DBSessionException() { }

    /// <summary>
    /// Initializes a new instance of the DBSessionException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DBSessionException(ErrorCode code, params object[] parameters) : base(code, parameters) {}

    /// <summary>
    /// Initializes a new instance of the DBSessionException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DBSessionException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) {}

    /// <summary>
    /// Initializes a new instance of the DBSessionException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public DBSessionException(Exception wrappedException) : base(wrappedException) {}

    #region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the DBSessionException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected DBSessionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    #endregion serialization supporting constructors

    #endregion Constructors and Destructor
  }

  /// <summary>
  /// This exception represents an error where the database returned more than one object to a query that is expected to process 
  /// only one object.
  /// </summary>
  [Serializable]
  public class MultipleObjectsFoundException : DataAccessException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the MultipleObjectsFoundException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the MultipleObjectsFoundException class.
    /// </summary>
    public MultipleObjectsFoundException() { }

    /// <summary>
    /// Initializes a new instance of the MultipleObjectsFoundException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public MultipleObjectsFoundException(ErrorCode code, params object[] parameters) : base(code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the MultipleObjectsFoundException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public MultipleObjectsFoundException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the MultipleObjectsFoundException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public MultipleObjectsFoundException(Exception wrappedException) : base(wrappedException) { }
#region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the MultipleObjectsFoundException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected MultipleObjectsFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


#endregion serialization supporting constructors


#endregion Constructors and Destructor
  }
}
