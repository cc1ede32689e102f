using BrariVan.Core.Configuration;

namespace BrariVan.Deployment.Common
{
    /// <summary>
    /// Deployment settings of this installation, read from the &lt;deployment&gt; element of the
    /// data-access configuration file.
    /// </summary>
    public static class DeploymentValues
    {
        /// <summary>
        /// Whether data is cached through the web client directory (attribute
        /// <c>webClientDataCacheDirectoryEnabled</c>; false when absent).
        /// </summary>
        public static bool IsBrariVanWebClientDataCacheDirectoryEnabled
        {
            get { return RampComponentConfiguration.GetDeploymentFlag(RampComponentConfiguration.DeploymentComponentName, "webClientDataCacheDirectoryEnabled"); }
        }
    }
}
