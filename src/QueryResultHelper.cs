using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Utility.Common;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// This class is created as a helper class for QueryResults
  /// so that callers can easily cast/convert the result of a 
  /// DataAccess.Execute query result into an appropriate data
  /// type and/or use a delegate to process the result directly
  /// 
  /// This will be especially handy for calls involving direct
  /// HQL and to a lesser extent simple sql.
  /// </summary>
  public static class QueryResultHelper
  {
    /// <knownbugs>
    /// The GetValue method may need to be reviewed to determine
    /// how casting/conversion will occur; doesn't work if you
    /// pass an object within an array or if the value is not
    /// an IDictionary-based result list.  However if used with 
    /// DataAccess.Execute that can be safely assumed.
    /// </knownbugs>
    /// <summary>
    /// Gets a value of a specific type from a QueryResults object
    /// based on the assumption that the underlying result value
    /// is an IDictionary and that only the first value in the 
    /// result will be casted to the appropriate target type.
    /// </summary>
    /// <typeparam name="T">The desired cast/conversion type</typeparam>
    /// <param name="list">The list object from the QueryResults object</param>
    /// <param name="fieldName">The field name of the object to be cast/converted</param>
    /// <returns>The successfully cast/converted object or default(T) if unsuccessful</returns>
    public static T GetValue<T>(IList list, string fieldName)
    {
      // Only the first row is read. An empty list, or a first row that is not an IDictionary,
      // gives default(T).
      if (list.Count != 0)
      {
        var dict = list[0] as IDictionary;
        if (dict != null)
        {
          return GetValue<T>(dict, fieldName);
        }
      }
      return default(T);
    }

    /// <knownbugs>
    /// The GetValue method may need to be reviewed to determine
    /// how casting/conversion will occur; doesn't work if you
    /// pass an object within an array or if the value is not
    /// an IDictionary-based result list.  However if used with 
    /// DataAccess.Execute that can be safely assumed.
    /// </knownbugs>
    /// <summary>
    /// Gets a value of a specific type from a QueryResults object
    /// based on the assumption that the underlying value is an 
    /// IDictionary and that only the first value in the result will
    /// be casted to the appropriate target type.
    /// </summary>
    /// <typeparam name="T">The desired cast/conversion type</typeparam>
    /// <param name="dict">The dictionary reference of the object to be cast/converted</param>
    /// <param name="fieldName">The key of the object to be cast/converted</param>
    /// <returns>The successfully cast/converted object or default(T) if unsuccessful</returns>
    public static T GetValue<T>(IDictionary dict, string fieldName)
    {
      // A missing key returns null from IDictionary for most implementations, which then yields
      // default(T).
      var value = dict[fieldName];
      return GetValue<T>(value);
    }

    /// <knownbugs>
    /// The GetValue method may need to be reviewed to determine
    /// how casting/conversion will occur; doesn't work if you
    /// pass an object within an array or if the value is not
    /// an IDictionary-based result list.  However if used with 
    /// DataAccess.Execute that can be safely assumed.
    /// </knownbugs>
    /// <summary>
    /// Gets a value of a specific type from a QueryResults object
    /// based on the assumption that the underlying value is an 
    /// object[] and that the value will correspond to the provided
    /// index in the array.
    /// </summary>
    /// <typeparam name="T">The desired cast/conversion type</typeparam>
    /// <param name="data">The data array of the object to be cast/converted</param>
    /// <param name="index">The index of the object to be cast/converted</param>
    /// <returns>The successfully cast/converted object or default(T) if unsuccessful</returns>
    public static T GetValue<T>(Object[] data, int index)
    {
      // An index outside the array throws IndexOutOfRangeException rather than returning
      // default(T).
      var value = data[index];
      return GetValue<T>(value);
    }

    /// <knownbugs>
    /// The GetValue method may need to be reviewed to determine
    /// how casting/conversion will occur; doesn't work if you
    /// pass an object within an array or if the value is not
    /// an IDictionary-based result list.  However if used with 
    /// DataAccess.Execute that can be safely assumed.
    /// </knownbugs>
    /// <summary>
    /// Gets a value of a specific type from the results of a
    /// query based on a direct value.
    /// </summary>
    /// <typeparam name="T">The desired cast/conversion type</typeparam>
    /// <param name="value">The value to be cast/converted</param>
    /// <returns>The successfully cast/converted object or default(T) if unsuccessful</returns>
    public static T GetValue<T>(object value)
    {
      // Both null and DBNull give default(T), so a nullable T becomes null and an int becomes 0.
      if (value != null && value != DBNull.Value)
      {
        // Nullable targets convert to their underlying type, and enums go through the enum's
        // underlying type, because Convert.ChangeType rejects both. For example, decimal 3 read
        // as MyEnum? becomes an int 3, from which the enum value is made.
        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // Values that cannot be converted throw InvalidCastException or FormatException; the
        // method never returns default(T) in that case.
        if (type.IsEnum)
          return (T)Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
        return (T)Convert.ChangeType(value, type);
      }
      return default(T);
    }

    /// <summary>
    /// Iterates all entrieds in the result list, treating each entry as 
    /// a value of the specified type and passing that to the action. 
    /// </summary>
    /// <typeparam name="T">The desired cast/convert type</typeparam>
    /// <param name="list">A result list of the results of a query/requery</param>
    /// <param name="action">The action delegate processes each query result as the specified type.</param>
    public static void ProcessResult<T>(IList list, Action<T> action)
    {
      // OfType silently skips entries of any other type and null entries.
      foreach (T item in list.OfType<T>())
      {
        action.Invoke(item);
      }
    }


    /// <summary>
    /// Iterates all entrieds in the result list, treating each entry as 
    /// an array (object[]) of object values and processes the array with 
    /// the supplied action delegate.
    /// </summary>
    /// <param name="list">A result list of the results of a query/requery</param>
    /// <param name="action">The action delegate processes each result set (object[]).</param>
    public static void ProcessResult(IList list, Action<Object[]> action)
    {
      ProcessResult<Object[]>(list, action);
    }
  }
}
