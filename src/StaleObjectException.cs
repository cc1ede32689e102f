/*
 * A DataAccessException subtype with no members of its own, so handlers that catch
 * DataAccessException also catch it while others can catch this type alone. Every constructor
 * passes its arguments unchanged to the matching base constructor, and the protected one lets the
 * serializable exception be rebuilt from SerializationInfo.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exception to be thrown if a stale data update error occurs.
    /// </summary>
    [Serializable]
    public class StaleObjectException : DataAccessException
    {
        public StaleObjectException()
            : base()
        {
        }

        public StaleObjectException(BrariVan.Framework.ErrorHandling.ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public StaleObjectException(Exception wrappedException, BrariVan.Framework.ErrorHandling.ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        }

        public StaleObjectException(Exception wrappedException)
            : base(wrappedException)
        {
        }

        protected StaleObjectException(
           SerializationInfo info,
           StreamingContext context)
            : base(info, context)
        {
        }
    }
}
