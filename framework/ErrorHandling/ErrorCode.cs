using System;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Identifies one kind of error. Subclasses list their codes as static fields, each marked
    /// with a <see cref="DefaultErrorMessageAttribute"/>.
    /// </summary>
    [Serializable]
    public class ErrorCode
    {
        private readonly string _code;

        /// <summary>
        /// A configuration value is missing or not supported.
        /// </summary>
        [DefaultErrorMessage("A configuration error has occurred.")]
        public static readonly ErrorCode ConfigurationError = new ErrorCode("Framework.ErrorHandling.001");

        /// <summary>
        /// A component could not be created or initialized.
        /// </summary>
        [DefaultErrorMessage("The component could not be initialized.")]
        public static readonly ErrorCode ComponentInitializationError = new ErrorCode("Framework.ErrorHandling.002");

        /// <summary>
        /// Creates a code from the text that uniquely identifies it.
        /// </summary>
        public ErrorCode(string code)
        {
            _code = code;
        }

        /// <summary>
        /// The text that uniquely identifies this code.
        /// </summary>
        public string Code
        {
            get { return _code; }
        }
    }

    /// <summary>
    /// The message of an error code; {0}, {1}... are filled from the exception's parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class DefaultErrorMessageAttribute : Attribute
    {
        private readonly string _message;

        public DefaultErrorMessageAttribute(string message)
        {
            _message = message;
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
