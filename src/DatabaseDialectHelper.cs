/*
 * Produces SQL Server specific text for the data access layer: connection strings, function and
 * procedure names, parameter names, date literals and SQL with literal values filled in. Members
 * that depend on the dialect check a static configuration that is read once, when the class is
 * first used. When that configuration is not SQL Server, most of them log an error and throw a
 * DataAccessException with ConfigurationError, while the two parameter normalizers return their
 * input unchanged. BuildSqlString uses GetSqlDateString and NormalizeSQLString to turn its
 * arguments into literal text before formatting.
 */
using System;
using System.Linq;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
  public static class DatabaseDialectHelper
  {
    public static NHibernateConfiguration NhibernateConfiguration { get { return _nhibernateConfiguration; } }

    public static string GetConnectionString(string server, string databaseName, string user, string password)
    {
      string connectionString = "";
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // The four arguments fill Data Source, Initial Catalog, User Id and Password, in that
        // order.
        connectionString = String.Format(sqlServerConnectionString, server, databaseName, user, password);
      }
      else
      {
        Log.Error("Unsupported database dialect.");
        throw new DataAccessException( ErrorCode.ConfigurationError );
      }
      return connectionString;
    }

    public static string NormalizeQuery(string sql)
    {
      return sql;
    }

    public static string NormalizeParameterizedSQL(string sql)
    {
      string s = NormalizeQuery(sql);
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // Each doubled at sign collapses to one, so "@@id" becomes "@id".
        s = s.Replace("@@", "@");
      }
      return s;
    }

    public static string NormalizeStoredProcedureParameter(string parameterName)
    {
      string s = parameterName;
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // Only the SQL Server dialect adds the at-sign prefix; for example "id" becomes "@id".
        s = "@" + parameterName;
      }
      return s;
    }
    
    public static string NormalizeStoredProcedureOrFunctionName(string objectName)
    {
      ValueUtility.AssertNotEmptyOrNullString("objectName", objectName);
      // A name without exactly one dollar sign is logged and returned as given instead of causing
      // a throw.
      if (! objectName.Contains("$"))
      {
        Log.Error("ERROR: Procedure Name or Function to normalize was malformed: " + objectName);
        return objectName;
      }
      string[] parts = objectName.Split(new char[]{'$'});
      if(parts.Length!=2)
      {
        Log.Error("ERROR: Procedure Name or Function to normalize was malformed: " + objectName); 
        return objectName;
      }
      string toReturn;
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // Rejoining the two parts gives the same text as the input, for example "a$b" stays "a$b".
        toReturn = parts[0] + "$" + parts[1];
      }
      else
      {
        Log.Error("Unsupported database dialect.");
        throw new DataAccessException( ErrorCode.ConfigurationError );
      }
      return toReturn;
    }

    public static string FunctionPrefix
    {
      get
      {
        if (_nhibernateConfiguration.IsSQLServerDialect)
        {
          return SqlServerFunctionPrefix;
        }
        Log.Error("Unsupported database dialect.");
        throw new DataAccessException( ErrorCode.ConfigurationError );
      }
    }

    public static string GetSqlDateString(DateTime dt)
    {
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // The escaped colons are written as literal colons, giving an ODBC timestamp escape of the
        // form { ts 'yyyy-MM-dd HH:mm:ss'}; fractions of a second are dropped and the Kind is not
        // converted.
        string d = dt.ToString("yyyy-MM-dd HH\\:mm\\:ss");
        return "{ ts " + String.Format("'{0}'", d) + "}";
      }
      Log.Error("Unsupported database dialect.");
      throw new DataAccessException( ErrorCode.ConfigurationError );
    }

    public static string GetSQLConvertDateToString()
    {
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        // Format template for SQL Server CONVERT, filled in order with the nvarchar length, the
        // expression and the style number.
        return "Convert(nvarchar({0}), {1}, {2})";
      }
      Log.Error("Unsupported database dialect.");
      throw new DataAccessException( ErrorCode.ConfigurationError );
    }

    public static string GetSQLGetUtcDate()
    {
      if (_nhibernateConfiguration.IsSQLServerDialect)
      {
        return "GetUTCDate()";
      }
      Log.Error("Unsupported database dialect.");
      throw new DataAccessException( ErrorCode.ConfigurationError );
    }

    public static string NormalizeSQLString(string source)
    {
      // Doubling each single quote lets the text sit inside a quoted SQL literal; the caller's
      // format must supply the surrounding quotes.
      return source.Replace("'", "''");

    }

    /// <summary>
    /// A DateTime becomes a complete quoted timestamp literal, a string only has its quotes
    /// doubled, and any other value, null included, passes to string.Format as it is.
    /// </summary>
    private static object NormalizeParameter(object arg)
    {
      if (arg is DateTime)
      {
        return GetSqlDateString((DateTime) arg);
      }
      if (arg is string)
      {
        return NormalizeSQLString((string)arg);
      }
      return arg;
    }
    /// <summary>
    /// For example, format "WHERE name = '{0}'" with argument "it's" gives "WHERE name = 'it''s'".
    /// </summary>
    public static string BuildSqlString(string format, params object[] args)
    {
      return string.Format(format, args.Select(NormalizeParameter).ToArray());
    }

    /// <summary>
    /// Read once during type initialization; every dialect check in this class goes through this
    /// instance.
    /// </summary>
    private static NHibernateConfiguration _nhibernateConfiguration = DataAccess.ConfigurationManager.NHibernate; 
    private static readonly string sqlServerConnectionString = "Data Source={0};Initial Catalog={1};User Id={2};Password={3};";
    private static readonly string SqlServerFunctionPrefix = "dbo.";
  }
}
