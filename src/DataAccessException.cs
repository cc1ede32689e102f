using System;
using System.Diagnostics;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{

  /// <summary>
  /// Represents errors from the DataAccess namespace.
  /// </summary>
  [Serializable]
  [DebuggerNonUserCode]
  public class DataAccessException : BaseException
  {
    #region Constructors and Destructor

    /// <overloads>Initializes a new instance of the DataAccessException class.</overloads>
    /// <summary>
    /// Initializes a new instance of the DataAccessException class.
    /// </summary>
    public DataAccessException() { }

    /// <summary>
    /// Initializes a new instance of the DataAccessException class.
    /// </summary>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DataAccessException(ErrorCode code, params object[] parameters) : base(code, parameters) {}

    /// <summary>
    /// Initializes a new instance of the DataAccessException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    /// <param name="code">The code that tells the user what is the reason of this exception.</param>
    /// <param name="parameters">Parameters to be passed back to help the error message.</param>
    public DataAccessException( Exception wrappedException , ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) {}

    /// <summary>
    /// Initializes a new instance of the DataAccessException class.
    /// </summary>
    /// <param name="wrappedException">The original exception being wrapped.</param>
    public DataAccessException( Exception wrappedException ) : base(wrappedException) {}

#region serialization supporting constructors

    // constructor for serialization support

    /// <summary>
    /// Initializes a new instance of the DataAccessException class.
    /// </summary>
    /// <param name="info">The serialization information.</param>
    /// <param name="context">The streaming context</param>
    protected DataAccessException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base( info , context) {}

#endregion serialization supporting constructors

#endregion Constructors and Destructor
  }
}
