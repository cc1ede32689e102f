/*
 * A separate DataAccessException subtype that adds no state or behaviour, letting callers catch
 * this case apart from other data access errors. Each constructor forwards to the base constructor
 * with the same arguments: error code and format parameters, an optional wrapped exception, or
 * serialization data for rebuilding the exception.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception to be thrown if a data update error occurs.
    /// </summary>
    [Serializable]
    public class UpdateSecurityException : DataAccessException
    {
        public UpdateSecurityException()
            :base() 
        {
        }

        public UpdateSecurityException(BrariVan.Framework.ErrorHandling.ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public UpdateSecurityException(Exception wrappedException, BrariVan.Framework.ErrorHandling.ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        }

        public UpdateSecurityException(Exception wrappedException)
         : base (wrappedException)
        {
        }

        protected UpdateSecurityException(
           SerializationInfo info,
           StreamingContext context)
        : base(info, context)
        {
        }
    }
}
