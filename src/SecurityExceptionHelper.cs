/*
 * Sorts exceptions from database writes into create, delete or update permission failures by
 * comparing database error numbers against three codes. A single shared instance is built on first
 * use. Its constructor reads the first code from a database view and derives the other two from
 * it. GetExceptionType then looks in one of two places for the error number. One is a SqlException
 * nested inside a HibernateException that is the exception's direct inner exception. The other is
 * the exception's Data entries.
 */
using NHibernate;
using System;
using System.Data.SqlClient;
using BrariVan.Utility.Common.Logging;
using System.Data;

namespace BrariVan.Core.DataAccess
{
    public class SecurityExceptionHelper
    {
        private static object _instanceLock = new object();
        private static SecurityExceptionHelper _instance = null;

        //Defaults
        private String _createExceptionCode = "59001";
        private String _deleteExceptionCode = "59002";
        private String _updateExceptionCode = "59003";

        private SecurityExceptionHelper()
        {
            GetFirstErrorMessage();
        }

        private string FirstErrorMessageNumberSQL = "select ErrorMessageNumber from vFirstErrorMessageNumber";

        private void GetFirstErrorMessage()
        {
            using (DataAccess dataAccess = DataAccessFactory.GetInstance())
            {
                using (IDbConnection connection = dataAccess.GetConnection(DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Default.ConnectionString))
                {
                    try
                    {
                        connection.Open();

                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = FirstErrorMessageNumberSQL;
                            // ExecuteScalar yields null when the view returns no row, and
                            // Convert.ToInt32 turns that into 0. A DBNull value instead throws,
                            // and the catch below wraps that exception.
                            int initialErrorMessageNumber = Convert.ToInt32(command.ExecuteScalar());

                            // The delete and update codes are the next two numbers moving away
                            // from zero. For example, 59001 gives 59002 and 59003, while -500
                            // gives -501 and -502. A value of 0 has sign 0, so all three codes
                            // become "0".
                            int delErrorMessageNumber = initialErrorMessageNumber + (Math.Sign(initialErrorMessageNumber) * 1);
                            int updateErrorMessageNumber = initialErrorMessageNumber + (Math.Sign(initialErrorMessageNumber) * 2);

                            _createExceptionCode = initialErrorMessageNumber.ToString();
                            _deleteExceptionCode = delErrorMessageNumber.ToString();
                            _updateExceptionCode = updateErrorMessageNumber.ToString();

                            if (Log.IsDebugLoggingEnabled)
                                Log.Debug("SecurityExceptionHelper: Error Message Numbers: Create={0}, Delete={1}, Update={2}",
                                    _createExceptionCode, _deleteExceptionCode, _updateExceptionCode);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                        // If this throws, the constructor fails and _instance stays null, so the
                        // next call to Instance() runs the query again.
                        throw new DataAccessException(DataAccessErrorCode.DatabaseErrorMessagesNotFound, e);
                    }
                    finally
                    {
                        if (connection != null)
                        {
                            // The connection is closed here even when the query failed. The using
                            // block still disposes it afterwards.
                            connection.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-checked locking means only the first caller builds the instance. The database
        /// query in the constructor runs while the lock is held, so concurrent first callers wait
        /// for it.
        /// </summary>
        public static SecurityExceptionHelper Instance()
        {
            if (_instance == null)
            {
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new SecurityExceptionHelper();
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// Determines if the exception was caused by a database permission issue
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public SecurityExceptionType GetExceptionType(Exception e)
        {
            SecurityExceptionType type = SecurityExceptionType.None;

            // Only the direct inner exception is examined. An exception that is itself a
            // HibernateException, or that nests one more deeply, falls through to the Data check
            // below.
            if (e.InnerException != null && e.InnerException is HibernateException)
            {
                HibernateException hibernateException = (HibernateException)e.InnerException;
                if (hibernateException.InnerException != null)
                {
                    if (hibernateException.InnerException is SqlException)
                    {
                        SqlException sqlException = (SqlException)hibernateException.InnerException;

                        // Class is the SQL Server severity level. Errors at any other severity
                        // always classify as None, even when their number matches a code.
                        if (sqlException.Class == 16)
                        {
                            String errorNumber = sqlException.Number.ToString();

                            // The number is compared as decimal text, matching the string form the
                            // codes were stored in.
                            if (errorNumber.Equals(_createExceptionCode))
                            {
                                type = SecurityExceptionType.Create;
                            }
                            else if (errorNumber.Equals(_deleteExceptionCode))
                            {
                                type = SecurityExceptionType.Delete;
                            }
                            else if (errorNumber.Equals(_updateExceptionCode))
                            {
                                type = SecurityExceptionType.Update;
                            }
                        }
                    }
                }
            }
            else if (e.Data.Contains("HelpLink.EvtSrc") && e.Data.Contains("HelpLink.EvtID"))
            {
                // Sybase does not put error messages into the SQLException, but into 
                // NHibernate exption Data collection for "HelpLink.EvtSrc"," HelpLink.EvtID"
                // with HeplLink.EvtScr = "MSSQLServer" and HelpLink.EvtID = Specific ErrorMessages
                if (e.Data["HelpLink.EvtSrc"].Equals("MSSQLServer"))
                    if (e.Data["HelpLink.EvtID"].Equals(_createExceptionCode))
                    {
                        // This branch is reached only when the inner exception is not a
                        // HibernateException. The Data values are compared to the string codes
                        // with object Equals, so an EvtID stored as a boxed number would not
                        // match.
                        type = SecurityExceptionType.Create;
                    }
                    else if (e.Data["HelpLink.EvtID"].Equals(_deleteExceptionCode))
                    {
                        type = SecurityExceptionType.Delete;
                    }
                    else if (e.Data["HelpLink.EvtID"].Equals(_updateExceptionCode))
                    {
                        type = SecurityExceptionType.Update;
                    }
            }

            return type;
        }
    }
}
