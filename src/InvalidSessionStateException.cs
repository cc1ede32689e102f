/*
 * Exception type for the data access layer with no members of its own. Every constructor forwards
 * its arguments unchanged to DataAccessException, and the serialization constructor lets a
 * serialized instance be rebuilt.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using BrariVan.Framework.ErrorHandling;

    [Serializable]
    public class InvalidSessionStateException : DataAccessException
    {
        public InvalidSessionStateException()
        {
        }

        public InvalidSessionStateException(Exception wrappedException) : base(wrappedException)
        {
        }

        public InvalidSessionStateException(ErrorCode code, params object[] parameters) : base(code, parameters)
        {
        }

        public InvalidSessionStateException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters)
        {
        }

        protected InvalidSessionStateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
