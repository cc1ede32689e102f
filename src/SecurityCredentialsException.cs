using System;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// Thrown when the password is incorrect or the database connection timed out.
  /// </summary>
  [Serializable]
  public class SecurityCredentialsException : DataAccessException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the SecurityCredentialsException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the SecurityCredentialsException class.
    /// </summary>
    public SecurityCredentialsException() { }

    /// <summary>
    /// Initializes a new instance of the SecurityCredentialsException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public SecurityCredentialsException(ErrorCode code, params object[] parameters) : base(code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the SecurityCredentialsException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public SecurityCredentialsException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) { }

    /// <summary>
    /// Initializes a new instance of the SecurityCredentialsException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public SecurityCredentialsException(Exception wrappedException) : base(wrappedException) { }

    #region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the SecurityCredentialsException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected SecurityCredentialsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

    #endregion serialization supporting constructors

    #endregion Constructors and Destructor
  }
}
