/*
 * Data-access exception type that adds no fields or behavior of its own. Each constructor hands
 * its arguments to the matching DataAccessException constructor: nothing, an error code with
 * parameters, a wrapped exception, or both.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
    [Serializable]
    public class DeleteSecurityException : DataAccessException
    {
        public DeleteSecurityException()
            : base()
        {
        }

        public DeleteSecurityException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public DeleteSecurityException(Exception wrappedException,
            ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        } 

        public DeleteSecurityException(Exception wrappedException)
            : base(wrappedException)
        { 
        }

        /// <summary>
        /// Together with Serializable, lets a serialized instance be rebuilt from its stored data.
        /// </summary>
        protected DeleteSecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
