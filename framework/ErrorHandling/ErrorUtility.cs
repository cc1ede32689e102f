/*
 * Builds a plain-text log report of an exception and its InnerException chain: type name, any
 * BaseException error code in brackets, message and stack trace, with a separator line before each
 * inner exception.
 */
using System;
using System.Text;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Formats exceptions for logs.
    /// </summary>
    public static class ErrorUtility
    {
        /// <summary>
        /// The type, error code, message and stack trace of an exception and of each inner one.
        /// </summary>
        public static string GetExceptionReport(Exception exception)
        {
            StringBuilder report = new StringBuilder();
            // A null exception skips the loop and yields an empty string.
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                // The reference comparison keeps the separator off the outermost exception.
                if (current != exception)
                {
                    report.AppendLine("--- Inner exception ---");
                }
                report.Append(current.GetType().FullName);
                BaseException baseException = current as BaseException;
                if (baseException != null && baseException.ErrorCode != null)
                {
                    report.Append(" [").Append(baseException.ErrorCode.Code).Append(']');
                }
                report.Append(": ").AppendLine(current.Message);
                if (current.StackTrace != null)
                {
                    report.AppendLine(current.StackTrace);
                }
            }
            // TrimEnd drops the newline left by the final AppendLine.
            return report.ToString().TrimEnd();
        }
    }
}
