using System;
using System.Linq;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// An error has occurred fetching or setting data to/from the database
  /// due to the database connection being unavailable.
  /// </summary>
  [Serializable]
  public class DBConnectionUnavailableException : DataAccessException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the DBConnectionUnavailableException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the DBConnectionUnavailableException class.
    /// </summary>
    public DBConnectionUnavailableException() { }

    /// <summary>
    /// Initializes a new instance of the DBConnectionUnavailableException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DBConnectionUnavailableException(ErrorCode code, params object[] parameters) : base(code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the DBConnectionUnavailableException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DBConnectionUnavailableException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the DBConnectionUnavailableException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public DBConnectionUnavailableException(Exception wrappedException) : base(wrappedException) { }

    #region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the DBConnectionUnavailableException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected DBConnectionUnavailableException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


    #endregion serialization supporting constructors

    #endregion Constructors and Destructor
  }

}
