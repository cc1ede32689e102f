using System;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// This exception represents an error trying to find an object in the database.  It is thrown when there is no object for the query that is requesting a unique object.
  /// </summary>
  [Serializable]
  public class ObjectNotFoundException : DataAccessException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the ObjectNotFoundException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the ObjectNotFoundException class.
    /// </summary>
    public ObjectNotFoundException() { }

    /// <summary>
    /// Initializes a new instance of the ObjectNotFoundException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public ObjectNotFoundException(ErrorCode code, params object[] parameters) : base(code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the ObjectNotFoundException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public ObjectNotFoundException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the ObjectNotFoundException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public ObjectNotFoundException(Exception wrappedException) : base(wrappedException) { }

    #region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the ObjectNotFoundException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected ObjectNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


    #endregion serialization supporting constructors

    #endregion Constructors and Destructor
  }
}
