namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Provider interceptor interface for extra stuff tied to a provider. 
    /// </summary>
    public interface IProviderInterceptor
    {
        /// <summary>
        /// The DBSession to be intercepted.
        /// </summary>
        DBSession DBSession
        {
            // Both accessors are required, so implementations must allow the session to be
            // reassigned.
            get;
            set;
        }
    } 
}
