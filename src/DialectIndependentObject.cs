/*
 * Wraps a raw column value so callers can read it as int, decimal, bool, string or DateTime
 * through conversion operators or the nullable As properties. Plain values of those types also
 * convert implicitly into a wrapper. The explicit operators expect a value to be present, while
 * the As properties return null for a null value, and most of them also return null for a value of
 * another type.
 */
using System;

namespace BrariVan.Core.DataAccess
{
  public class DialectIndependentObject
  {
    private object _value;

    public object Value
    {
      get { return _value; }
    }

    public DialectIndependentObject(object aValue)
    {
      _value = aValue;
    }

    public static explicit operator int(DialectIndependentObject obj)
    {
        // Convert.ToInt32 accepts any convertible value and rounds decimals to even, so 2.5 gives
        // 2 and 3.5 gives 4.
        return Convert.ToInt32(obj.Value);
    }

    public static implicit operator DialectIndependentObject(int obj)
    {
      return new DialectIndependentObject(obj);
    }

    public int? AsIntNullable
    {
      get
      {
        if (_value == null)
        {
          return null;
        }
        else if (_value.GetType().Equals(typeof(Decimal)))
        {
          // The cast truncates a decimal, so 3.7 gives 3; other numeric types such as long reach
          // the as-cast below and yield null.
          return (int) (decimal) _value;
        }
        else
        {
          return _value as int?;
        }
      }
    }

    public static explicit operator decimal(DialectIndependentObject obj)
    {
        return (decimal)obj.Value;
    }

    public static implicit operator DialectIndependentObject(decimal obj)
    {
      return new DialectIndependentObject(obj);
    }

    public decimal? asDecimalNullable
    {
      get
      {
        return _value as decimal?;
      }
    }

    public static explicit operator bool(DialectIndependentObject obj)
    {
        // A value that is not Boolean goes through Convert.ToInt32, so decimal 1 gives true and 0
        // gives false.
        if (obj.Value.GetType().Equals(typeof(System.Boolean)))
        {
            return (bool)obj.Value;
        }
        int i = Convert.ToInt32(obj.Value);
        return i == 0 ? false : true;
    }

    public static implicit operator DialectIndependentObject(bool obj)
    {
      return new DialectIndependentObject(obj);
    }

    public bool? AsBoolNullable
    {
      get
      {
        if (_value == null)
        {
          return null;
        }
        int i = Convert.ToInt32(_value);
        return i == 0 ? false : true;
      }
    }

    public static implicit operator string(DialectIndependentObject obj)
    {
        // Decimals are formatted with the current culture; any other value that is not a string
        // makes the cast below throw InvalidCastException.
        if (obj.Value.GetType().Equals(typeof(Decimal)))
        {
          return System.Convert.ToString((Decimal)obj.Value);
        }
        return (String)obj.Value;
    }

    public string AsString
    {
      get
      {
        return _value as string;
      }
    }

    public static implicit operator DialectIndependentObject(string obj)
    {
      return new DialectIndependentObject(obj);
    }

    public static explicit operator DateTime(DialectIndependentObject obj)
    {
        return (DateTime)obj.Value;
    }

    public static implicit operator DialectIndependentObject(DateTime obj)
    {
      return new DialectIndependentObject(obj);
    }

    public DateTime? AsDateTimeNullable
    {
      get
      {
        return _value as DateTime?;
      }
    }
  }
}
