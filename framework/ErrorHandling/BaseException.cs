using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Base of the product's exceptions. Its message is the default message of its
    /// <see cref="ErrorCode"/>, filled with its parameters; a wrapped exception is the
    /// InnerException.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        private readonly ErrorCode _errorCode;
        private readonly object[] _parameters = new object[0];

        public BaseException()
        {
        }

        public BaseException(ErrorCode code, params object[] parameters)
        {
            _errorCode = code;
            _parameters = parameters ?? new object[0];
        }

        public BaseException(Exception wrapped, ErrorCode code, params object[] parameters)
            : base(null, wrapped)
        {
            _errorCode = code;
            _parameters = parameters ?? new object[0];
        }

        public BaseException(Exception wrapped)
            : base(wrapped == null ? null : wrapped.Message, wrapped)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
#pragma warning disable SYSLIB0051
            : base(info, context)
#pragma warning restore SYSLIB0051
        {
        }

        /// <summary>
        /// The code of this error; null when the exception only wraps another one.
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return _errorCode; }
        }

        public override string Message
        {
            get
            {
                if (_errorCode == null)
                {
                    return base.Message;
                }
                string message = GetDefaultMessage(_errorCode);
                if (_parameters.Length == 0)
                {
                    return message;
                }
                return string.Format(CultureInfo.InvariantCulture, message, _parameters);
            }
        }

        /// <summary>
        /// Finds the default message of a code on the static fields of its type and base types;
        /// the code itself when none is declared.
        /// </summary>
        public static string GetDefaultMessage(ErrorCode code)
        {
            for (Type type = code.GetType(); type != null && typeof(ErrorCode).IsAssignableFrom(type); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(ErrorCode).IsAssignableFrom(field.FieldType) || !code.Equals(field.GetValue(null)))
                    {
                        continue;
                    }
                    DefaultErrorMessageAttribute attribute = field.GetCustomAttribute<DefaultErrorMessageAttribute>();
                    if (attribute != null)
                    {
                        return attribute.Message;
                    }
                }
            }
            return code.Code;
        }
    }

    /// <summary>
    /// An error raised by the framework itself.
    /// </summary>
    [Serializable]
    public class FrameworkException : BaseException
    {
        public FrameworkException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        public FrameworkException(Exception wrapped, ErrorCode code, params object[] parameters)
            : base(wrapped, code, parameters)
        {
        }
    }
}
