using System;

namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Checks of plain values.
    /// </summary>
    public static class ValueUtility
    {
        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Throws ArgumentException, naming the value, when it is null or empty.
        /// </summary>
        public static void AssertNotEmptyOrNullString(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(name + " must not be null or empty.", name);
            }
        }
    }

    /// <summary>
    /// Date conversions.
    /// </summary>
    public static class DateUtility
    {
        /// <summary>
        /// The value, or DateTime.MinValue for null.
        /// </summary>
        public static DateTime ConvertNullableDateTime(DateTime? value)
        {
            return value.HasValue ? value.Value : DateTime.MinValue;
        }
    }

    /// <summary>
    /// Whether a unit of work holds changes not yet written.
    /// </summary>
    public enum ObjectState
    {
        Clean,
        Dirty
    }
}
