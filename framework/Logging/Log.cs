/*
 * Writes one line per entry to standard error: local time, level, category name in brackets, then
 * the message, formatted with the invariant culture. Debug and TraceOut entries depend on the
 * BRARIVAN_DEBUG_LOGGING variable, read afresh on each call; Info, Warn, Error and Fatal are
 * written unconditionally. Exception overloads render the exception through
 * ErrorUtility.GetExceptionReport, and TraceIn with TraceOut time a call using this file's
 * Stopwatch subclass.
 */
using System;
using System.Globalization;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// Writes log entries, with their time, level and category, to standard error. Debug
    /// entries are written only when the environment variable BRARIVAN_DEBUG_LOGGING is "true".
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// The variable that switches debug logging on.
        /// </summary>
        public const string DebugLoggingVariable = "BRARIVAN_DEBUG_LOGGING";

        /// <summary>
        /// Used by the overloads that take no category, and by Write when a null category is
        /// passed.
        /// </summary>
        private static readonly LoggingCategory _generalCategory = new LoggingCategory("General");

        public static bool IsDebugLoggingEnabled
        {
            get
            {
                string value = Environment.GetEnvironmentVariable(DebugLoggingVariable);
                // Compared without regard to case, so TRUE or True also enables debug output;
                // values such as 1 or yes do not, and an unset variable reads as null.
                return value != null && value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public static void Debug(string format, params object[] args)
        {
            // When debug is off, Format is never called, so the format string and arguments are
            // not examined at all.
            if (IsDebugLoggingEnabled)
            {
                Write("DEBUG", _generalCategory, Format(format, args));
            }
        }

        public static void Info(string message)
        {
            Write("INFO", _generalCategory, message);
        }

        public static void Warn(string message)
        {
            Write("WARN", _generalCategory, message);
        }

        public static void Warn(LoggingCategory category, string message)
        {
            Write("WARN", category, message);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", _generalCategory, Format(format, args));
        }

        public static void Error(Exception exception)
        {
            Write("ERROR", _generalCategory, ErrorUtility.GetExceptionReport(exception));
        }

        public static void Error(Exception exception, string message)
        {
            // The caller's message comes first, then the exception report on the following line.
            Write("ERROR", _generalCategory, message + Environment.NewLine + ErrorUtility.GetExceptionReport(exception));
        }

        public static void Error(LoggingCategory category, Exception exception)
        {
            Write("ERROR", category, ErrorUtility.GetExceptionReport(exception));
        }

        public static void Fatal(string message)
        {
            Write("FATAL", _generalCategory, message);
        }

        /// <summary>
        /// Starts timing a call; pass the result to TraceOut.
        /// </summary>
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            return Stopwatch.StartNew();
        }

        /// <summary>
        /// Logs, at debug level, the time since TraceIn.
        /// </summary>
        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            // Stopped whether or not debug is on, so Elapsed stays frozen at this point for any
            // later reader.
            stopwatch.Stop();
            if (IsDebugLoggingEnabled)
            {
                // 0.### keeps at most three decimals and drops trailing zeros: 12.34567 ms prints
                // as 12.346 and 5 ms as 5.
                Write("DEBUG", category, string.Format(CultureInfo.InvariantCulture, "Call took {0:0.###} ms", stopwatch.Elapsed.TotalMilliseconds));
            }
        }

        private static string Format(string format, object[] args)
        {
            // Without arguments the text is returned unchanged, so a message containing braces
            // such as {id} does not throw FormatException.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(string level, LoggingCategory category, string message)
        {
            // DateTime.Now gives this machine's local time, shown to the millisecond.
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}",
                DateTime.Now, level, category == null ? _generalCategory.Name : category.Name, message);
            Console.Error.WriteLine(line);
        }
    }

    /// <summary>
    /// The part of the product a log entry comes from.
    /// </summary>
    public class LoggingCategory
    {
        private readonly string _name;

        public LoggingCategory(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// Times a traced call (see Log.TraceIn).
    /// </summary>
    public class Stopwatch : System.Diagnostics.Stopwatch
    {
        /// <summary>
        /// new hides the base StartNew, whose result is a System.Diagnostics.Stopwatch and could
        /// not be passed to TraceOut.
        /// </summary>
        public static new Stopwatch StartNew()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }
    }
}
