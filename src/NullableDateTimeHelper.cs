using System;
using System.Reflection;
using BrariVan.Utility.Common;

namespace BrariVan.Core.DataAccess
{
  /// <summary>
  /// this class is designed to be used inside a class that takes care of date time conversions.
  /// You can create one of these helpers in the constructor of the data.
  /// It takes a object that is the owner of the date time and the field name where the date
  /// time is stored.
  /// 
  /// This helpers has Set and get methods.
  /// It takes care of the proper conversion
  /// using either the DataAccessFactory or the DateUtility
  /// to do the conversion.
  /// </summary>
  public class NullableDateTimeHelper
  {
    private Object _container;
    private string _fieldName;
    /// <summary>
    /// NonPublic only: the named field must be private or protected, or GetField returns null and
    /// Get/Set throw NullReferenceException.
    /// </summary>
    private BindingFlags _bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    /// <param name="container">The object that holds the data</param>
    /// <param name="fieldName">The name of the field of the variable that contains the date time</param>
    public NullableDateTimeHelper(Object container, string fieldName)
    {
      _container = container;
      _fieldName = fieldName;
    }

    /// <summary>
    /// Will convert a date time to stored time 
    /// </summary>
    /// <param name="value">The date value that will be converted</param>
    /// <param name="type">the type of the value passed in</param>
    public void Set(DateTime? value, DateTimeType type)
    {
      // An unknown type does nothing; the field keeps its old value.
      switch (type)
      {
        case DateTimeType.ClientLocal:
          SetValue(ConvertClientLocalToStored(value));
          break; 
        case DateTimeType.ClientUTC:
          SetValue(ConvertClientUTCToStored(value));
          break;
        case DateTimeType.ServerLocal:
          SetValue(ConvertServerLocalToStored(value));
          break;
        case DateTimeType.ServerUTC:
          SetValue(ConvertServerUTCToStored(value));
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Get the date time requested
    /// </summary>
    /// <param name="type">Get the date time in this type</param>
    /// <returns>The date time in the proper type</returns>
    public DateTime? Get(DateTimeType type)
    {
      DateTime? dt = null;
      switch (type)
      {
        case DateTimeType.ClientLocal:
          dt = ConvertStoredToClientLocal();
          break; 
        case DateTimeType.ClientUTC:
          dt = ConvertStoredToClientUTC();
          break;
        case DateTimeType.ServerLocal:
          dt = ConvertStoredToServerLocal();
          break;
        case DateTimeType.ServerUTC:
          dt = ConvertStoredToServerUTC();
          break;
      }
      return dt;
    }

    private DateTime? ConvertStoredToClientUTC()
    {
      // Null stays null, as on the setter path.
      DateTime? value = GetValue();
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        // This is the single-argument ToLocalDateTime, unlike DateTimeHelper, which passes
        // synchronizeWithServer.
        dt = dataAccess.ToLocalDateTime(DateUtility.ConvertNullableDateTime(value)).ToUniversalTime();
      }
      return dt; 
    }
    private DateTime? ConvertStoredToServerUTC()
    {
      return GetValue();
    }
    private DateTime? ConvertStoredToClientLocal()
    {
      DateTime? value = GetValue();
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToLocalDateTime(DateUtility.ConvertNullableDateTime(value));
      }
      return dt;
    }
    private DateTime? ConvertStoredToServerLocal()
    {
      DateTime? tmp = GetValue();
      if (tmp != null)
        tmp = tmp.Value.ToLocalTime();
      return tmp;
    }

    private DateTime? ConvertClientUTCToStored(DateTime? value)
    {
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToStoredDateTime(DateUtility.ConvertNullableDateTime(value).ToLocalTime());
      }
      return dt;
    }
    private DateTime? ConvertServerUTCToStored(DateTime? value)
    {
      return value;
    }
    private DateTime? ConvertClientLocalToStored(DateTime? value)
    {
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToStoredDateTime(DateUtility.ConvertNullableDateTime(value));
      }
      return dt;
    }
    private DateTime? ConvertServerLocalToStored(DateTime? value)
    {
      if (value == null)
        return value;

      return value.Value.ToUniversalTime();
    }

    private DateTime? GetValue()
    {
      // This cast requires the field to be DateTime?. A non-nullable DateTime field still unboxes,
      // but a field of any other type throws.
      return (DateTime?)GetFieldInfo().GetValue(_container);
    }
    private void SetValue(DateTime? value)
    {
      GetFieldInfo().SetValue(_container, value);
    }
    /// <summary>
    /// The FieldInfo is looked up again on every call rather than cached.
    /// </summary>
    private FieldInfo GetFieldInfo()
    {
      return _container.GetType().GetField(_fieldName, _bindingFlags);
    }
  }
}
