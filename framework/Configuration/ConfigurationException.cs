using System;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A configuration could not be read or used.
    /// </summary>
    [Serializable]
    public class ConfigurationException : BaseException
    {
        public ConfigurationException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public ConfigurationException(Exception wrapped, ErrorCode code, params object[] parameters)
            : base(wrapped, code, parameters)
        {
        }
    }

    /// <summary>
    /// Error codes of the configuration.
    /// </summary>
    [Serializable]
    public sealed class ConfigurationErrorCode : ErrorCode
    {
        private ConfigurationErrorCode(string code)
            : base(code)
        {
        }

        /// <summary>
        /// A component's configuration could not be read or its deployment resolved.
        /// </summary>
        [DefaultErrorMessage("The configuration could not be loaded: {0}")]
        public static readonly ConfigurationErrorCode ConfigurationBoostrapError = new ConfigurationErrorCode("Core.Configuration.001");
    }
}
