/*
 * Exception type for data access that adds nothing to DataAccessException. Its constructors pass
 * an error code and parameters, a wrapped exception, both, or nothing straight to the base.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
    [Serializable]
    public class InvalidSessionException : DataAccessException
    {
        public InvalidSessionException()
            : base()
        {
        }

        public InvalidSessionException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public InvalidSessionException(Exception wrappedException,
            ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        } 

        public InvalidSessionException(Exception wrappedException)
            : base(wrappedException)
        { 
        }

        /// <summary>
        /// Rebuilds an instance from serialized data, which pairs with the Serializable attribute.
        /// </summary>
        protected InvalidSessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
