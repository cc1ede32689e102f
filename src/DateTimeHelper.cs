/*
 * Converts date-time values between the stored form, which the parameter names call server UTC,
 * and four views chosen by DateTimeType: client local, client UTC, server local and server UTC.
 * Set and NullableSet write the converted value through a ref argument and can call a delegate
 * when the value changed; Get and NullableGet convert a stored value back. Server conversions use
 * this process's time zone through ToLocalTime and ToUniversalTime. Each client conversion gets a
 * DataAccess from DataAccessFactory and disposes it before returning. The nullable variants keep
 * null as null without touching the database layer.
 */
using System;
using System.Collections.Generic;
using BrariVan.Utility.Common;

namespace BrariVan.Core.DataAccess
{
  public static class DateTimeHelper
  {
    public delegate void NotifyValueChanged(string eventInformation);
    /// <summary>
    /// Shorthand for the full Set without change notification.
    /// </summary>
    public static void Set(ref DateTime valueToSet, DateTime value, DateTimeType type, bool synchronizeWithServer)
    {
      Set(ref valueToSet, value, type, synchronizeWithServer, null, null);
    }

    public static void Set(ref DateTime valueToSet, DateTime value, DateTimeType type, bool synchronizeWithServer, NotifyValueChanged notifyValueChanged, string eventInformation)
    {
      // The previous value is kept because the switch overwrites valueToSet before the change
      // check.
      DateTime oldDate = valueToSet;
      switch (type)
      {
        case DateTimeType.ClientLocal:
          valueToSet = ConvertClientLocalToStored(value, synchronizeWithServer);
          break;
        case DateTimeType.ClientUTC:
          valueToSet = ConvertClientUTCToStored(value, synchronizeWithServer);
          break;
        case DateTimeType.ServerLocal:
          valueToSet = ConvertServerLocalToStored(value);
          break;
        case DateTimeType.ServerUTC:
          valueToSet = ConvertServerUTCToStored(value);
          break;
        // An unrecognised type leaves valueToSet untouched, so no notification follows.
        default:
          break;
      }
      // DateTime inequality compares ticks only, so a value that differs only in Kind counts as
      // unchanged; with a null delegate no comparison is made.
      bool valueChanged = notifyValueChanged != null && valueToSet != oldDate;
      if(valueChanged)
      {
        notifyValueChanged.Invoke(eventInformation);
      }
    }
    public static DateTime Get(DateTime serverUTCValue, DateTimeType type, bool synchronizeWithServer)
    {
      // Stays DateTime.MinValue when type matches no case.
      DateTime dt = new DateTime();
      switch (type)
      {
        case DateTimeType.ClientLocal:
          dt = ConvertStoredToClientLocal(serverUTCValue, synchronizeWithServer);
          break;
        case DateTimeType.ClientUTC:
          dt = ConvertStoredToClientUTC(serverUTCValue, synchronizeWithServer);
          break;
        case DateTimeType.ServerLocal:
          dt = ConvertStoredToServerLocal(serverUTCValue);
          break;
        case DateTimeType.ServerUTC:
          dt = ConvertStoredToServerUTC(serverUTCValue);
          break;
        default:
          break;
      }
      return dt;
    }

    /// <summary>
    /// Shorthand for the full NullableSet without change notification.
    /// </summary>
    public static void NullableSet(ref DateTime? valueToSet, DateTime? value, DateTimeType type, bool synchronizeWithServer)
    {
      NullableSet(ref valueToSet, value, type, synchronizeWithServer, null, null);
    }

    public static void NullableSet(ref DateTime? valueToSet, DateTime? value, DateTimeType type, bool synchronizeWithServer,
      NotifyValueChanged notifyValueChanged, string eventInformation)
    {
      DateTime? oldDate = valueToSet;
      switch (type)
      {
        case DateTimeType.ClientLocal:
          valueToSet = ConvertNullableClientLocalToStored(value, synchronizeWithServer);
          break;
        case DateTimeType.ClientUTC:
          valueToSet = ConvertNullableClientUTCToStored(value, synchronizeWithServer);
          break;
        case DateTimeType.ServerLocal:
          valueToSet = ConvertNullableServerLocalToStored(value);
          break;
        case DateTimeType.ServerUTC:
          valueToSet = ConvertNullableServerUTCToStored(value);
          break;
        default:
          break;
      }
      // The default comparer treats two nulls as equal and a null against a value as a change, so
      // clearing a date that was set triggers the notification.
      bool valueChanged = notifyValueChanged != null && !EqualityComparer<DateTime?>.Default.Equals(valueToSet, oldDate);
      if (valueChanged)
      {
        notifyValueChanged.Invoke(eventInformation);
      }
    }
    public static DateTime? NullableGet(DateTime? serverUTCValue, DateTimeType type, bool synchronizeWithServer)
    {
      // Stays null when type matches no case.
      DateTime? dt = null;
      switch (type)
      {
        case DateTimeType.ClientLocal:
          dt = ConvertNullableStoredToClientLocal(serverUTCValue, synchronizeWithServer);
          break;
        case DateTimeType.ClientUTC:
          dt = ConvertNullableStoredToClientUTC(serverUTCValue, synchronizeWithServer);
          break;
        case DateTimeType.ServerLocal:
          dt = ConvertNullableStoredToServerLocal(serverUTCValue);
          break;
        case DateTimeType.ServerUTC:
          dt = ConvertNullableStoredToServerUTC(serverUTCValue);
          break;
        default:
          break;
      }
      return dt;
    }


    private static DateTime ConvertStoredToClientUTC(DateTime value, bool synchronizeWithServer)
    {
      DateTime dt = new DateTime();
      // The using block disposes the DataAccess instance right after the single conversion call.
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        // ToUniversalTime shifts Local and Unspecified results by this process's offset and leaves
        // a Utc result unchanged, so the outcome depends on the Kind that ToLocalDateTime returns.
        dt = dataAccess.ToLocalDateTime(value, synchronizeWithServer).ToUniversalTime();
      }
      return dt;
    }

    private static DateTime ConvertStoredToServerUTC(DateTime value)
    {
      return value;
    }

    private static DateTime ConvertStoredToClientLocal(DateTime value, bool synchronizeWithServer)
    {
      DateTime dt = new DateTime();
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToLocalDateTime(value, synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime ConvertStoredToServerLocal(DateTime value)
    {
      // ToLocalTime treats an Unspecified Kind as UTC, so a stored value read without a Kind is
      // still shifted by the local offset.
      return value.ToLocalTime();
    }

    private static DateTime ConvertClientUTCToStored(DateTime value, bool synchronizeWithServer)
    {
      DateTime dt = new DateTime();
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        // The UTC input is first moved to this process's local time, so ToStoredDateTime gets the
        // same kind of value as on the ClientLocal path.
        dt = dataAccess.ToStoredDateTime(value.ToLocalTime(), synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime ConvertServerUTCToStored(DateTime value)
    {
      return value;
    }

    private static DateTime ConvertClientLocalToStored(DateTime value, bool synchronizeWithServer)
    {
      DateTime dt = new DateTime();
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToStoredDateTime(value, synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime ConvertServerLocalToStored(DateTime value)
    {
      // ToUniversalTime treats an Unspecified Kind as local time and returns a value already
      // marked Utc unchanged.
      return value.ToUniversalTime();
    }

    private static DateTime? ConvertNullableStoredToClientUTC(DateTime? value, bool synchronizeWithServer)
    {
      // Null stays null, as on the setter path.
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToLocalDateTime(DateUtility.ConvertNullableDateTime(value), synchronizeWithServer).ToUniversalTime();
      }
      return dt;
    }

    private static DateTime? ConvertNullableStoredToServerUTC(DateTime? value)
    {
      return value;
    }

    private static DateTime? ConvertNullableStoredToClientLocal(DateTime? value, bool synchronizeWithServer)
    {
      // Returning early avoids creating a DataAccess instance for a null date.
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToLocalDateTime(DateUtility.ConvertNullableDateTime(value), synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime? ConvertNullableStoredToServerLocal(DateTime? value)
    {
      // Nullable form of ConvertStoredToServerLocal; null passes through unchanged.
      DateTime? tmp = value;
      if (tmp != null)
        tmp = tmp.Value.ToLocalTime();
      return tmp;
    }

    private static DateTime? ConvertNullableClientUTCToStored(DateTime? value, bool synchronizeWithServer)
    {
      if (value == null)
        return value;

      // Once null is ruled out, this follows the same route as ConvertClientUTCToStored.
      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToStoredDateTime(DateUtility.ConvertNullableDateTime(value).ToLocalTime(), synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime? ConvertNullableServerUTCToStored(DateTime? value)
    {
      return value;
    }

    private static DateTime? ConvertNullableClientLocalToStored(DateTime? value, bool synchronizeWithServer)
    {
      if (value == null)
        return value;

      DateTime? dt = null;
      using (DataAccess dataAccess = DataAccessFactory.GetInstance())
      {
        dt = dataAccess.ToStoredDateTime(DateUtility.ConvertNullableDateTime(value), synchronizeWithServer);
      }
      return dt;
    }

    private static DateTime? ConvertNullableServerLocalToStored(DateTime? value)
    {
      if (value == null)
        return value;

      // For a present value this is the same conversion as ConvertServerLocalToStored.
      return value.Value.ToUniversalTime();
    }
  }
}
