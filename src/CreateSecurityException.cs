/*
 * Exception type for the data access layer that adds no state or behavior of its own: each
 * constructor passes its arguments unchanged to the DataAccessException base. The protected
 * constructor taking SerializationInfo lets a serialized instance be rebuilt.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using BrariVan.Framework.ErrorHandling;

    [Serializable]
    public class CreateSecurityException : DataAccessException
    {
        public CreateSecurityException()
        {
        }

        public CreateSecurityException(Exception wrappedException) : base(wrappedException)
        {
        }

        public CreateSecurityException(ErrorCode code, params object[] parameters) : base(code, parameters)
        {
        }

        public CreateSecurityException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters)
        {
        }

        protected CreateSecurityException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
