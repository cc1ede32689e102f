// Stands in for NHibernate's SQL Server dialect (MsSql2012Dialect and its kin): NHibernate's MySQL57Dialect
// for the MariaDB stand-in, named for SQL Server so that the library's SQL Server checks hold, whose
// exception converter also puts the MariaDB error number where SQL Server's SqlException carries its own
// (Data "HelpLink.EvtSrc" = "MSSQLServer", "HelpLink.EvtID" = number).
using System;
using MySqlConnector;
using NHibernate.Dialect;
using NHibernate.Exceptions;

namespace BrariVan.Stubs.SqlServer
{
    public class MsSqlStandInDialect : MySQL57Dialect
    {
        public override ISQLExceptionConverter BuildSQLExceptionConverter()
        {
            return new MsSqlStandInExceptionConverter(base.BuildSQLExceptionConverter());
        }
    }

    /// <summary>NHibernate's default conversion, plus the MySqlException's Number in Data as SQL Server gives it.</summary>
    public class MsSqlStandInExceptionConverter : ISQLExceptionConverter
    {
        private readonly ISQLExceptionConverter inner;

        public MsSqlStandInExceptionConverter(ISQLExceptionConverter inner)
        {
            this.inner = inner;
        }

        public Exception Convert(AdoExceptionContextInfo exceptionInfo)
        {
            var result = inner.Convert(exceptionInfo);
            for (var e = exceptionInfo.SqlException; e != null; e = e.InnerException)
            {
                if (e is MySqlException mySqlException)
                {
                    result.Data["HelpLink.EvtSrc"] = "MSSQLServer";
                    result.Data["HelpLink.EvtID"] = mySqlException.Number.ToString();
                    break;
                }
            }
            return result;
        }
    }
}
