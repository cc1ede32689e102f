/*
 * Data-access exception that adds no members of its own. Every constructor forwards to the
 * matching base constructor, taking an error code with parameters, an inner exception, both, or
 * nothing.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
    [Serializable]
    public class InvalidTransactionException : DataAccessException
    {
        public InvalidTransactionException()
            : base()
        {
        }

        public InvalidTransactionException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public InvalidTransactionException(Exception wrappedException,
            ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        } 

        public InvalidTransactionException(Exception wrappedException)
            : base(wrappedException)
        { 
        }

        /// <summary>
        /// Lets serialization restore the exception, relying on the base class to read its stored
        /// fields.
        /// </summary>
        protected InvalidTransactionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
