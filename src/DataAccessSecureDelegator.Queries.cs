/*
 * Runs queries for the delegator: HQL deletes, bulk updates and queries, native SQL reads and
 * writes, DataSet loads, stored procedures and identifier generation. Many operations come in two
 * forms. The SecurityCredentials form calls the DBSession form inside RunInOneTimeSession, which
 * opens, connects, flushes and closes a throwaway session around it. The DBSession form runs
 * through RunInSession on the connected session's NHibernate session, which converts provider
 * failures. DataSet loading and procedures bypass NHibernate and run ADO.NET commands on the
 * session's own connection, enlisted by Enlist in its active transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using NHibernate;
using NHibernate.Engine;
using NHibernate.Persister.Entity;
using NHibernate.Transform;

using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        #region HQL

        /// <summary>
        /// The delete runs in a one-time session that is flushed before it closes, so the deletions
        /// reach the database before this returns.
        /// </summary>
        public void DeleteObjects(SecurityCredentials credentials, string hql)
        {
            RunInOneTimeSession(credentials, delegate(DBSession s) { DeleteObjects(s, hql); });
        }

        /// <summary>
        /// The objects the HQL selects are loaded and deleted one by one, so cascades and
        /// versions apply.
        /// </summary>
        public void DeleteObjects(DBSession s, string hql)
        {
            // The count that NHibernate's Delete returns is dropped. In the DBSession form the
            // deletes are written only at the session's next flush.
            RunInSession(s, delegate(ISession session) { session.Delete(hql); });
        }

        public int BatchUpdate(SecurityCredentials credentials, string sql, Type type)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return BatchUpdate(s, sql, type); });
        }

        /// <summary>
        /// Runs the HQL update or delete and evicts the type from the provider cache.
        /// </summary>
        public int BatchUpdate(DBSession s, string sql, Type type)
        {
            return RunInSession(s, delegate(ISession session)
            {
                // CreateQuery parses sql as HQL. ExecuteUpdate writes straight to the database
                // without going through the session's loaded objects, so objects already in this
                // session keep their old state.
                int rows = session.CreateQuery(sql).ExecuteUpdate();
                // The type is evicted only after the update succeeded. If ExecuteUpdate throws,
                // the cache is left as it was and RunInSession converts the failure.
                session.SessionFactory.EvictEntity(type.FullName);
                return rows;
            });
        }

        public IList ExecuteQuery(SecurityCredentials credentials, string queryString, IList parms)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteQuery(s, queryString, parms); });
        }

        public IList ExecuteQuery(DBSession s, string queryString, IList parms)
        {
            // SetParameters returns the same query so that binding and List chain. Each result is
            // an entity, a scalar or an object[], depending on the select clause.
            return RunInSession(s, delegate(ISession session) { return SetParameters(session.CreateQuery(queryString), parms).List(); });
        }

        public IList ExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteNamedQuery(s, queryName, parms); });
        }

        public IList ExecuteNamedQuery(DBSession s, string queryName, IList parms)
        {
            // A failure inside the delegate, such as an unknown query name, goes through
            // ConvertException and usually becomes a ProviderException with UnknownProviderError.
            return RunInSession(s, delegate(ISession session) { return SetParameters(session.GetNamedQuery(queryName), parms).List(); });
        }

        /// <summary>
        /// Binds each NamedParameter, with its provider type when it has one.
        /// </summary>
        private static IQuery SetParameters(IQuery query, IList parms)
        {
            // A null list binds nothing. The foreach casts every element to NamedParameter, so an
            // element of any other type throws InvalidCastException.
            if (parms != null)
            {
                foreach (NamedParameter parameter in parms)
                {
                    // With a provider type the value is bound with that NHibernate type; without
                    // one, NHibernate chooses the type from the value.
                    if (parameter.ProviderType != null)
                    {
                        query.SetParameter(parameter.Name, parameter.Value, parameter.ProviderType);
                    }
                    else
                    {
                        query.SetParameter(parameter.Name, parameter.Value);
                    }
                }
            }
            return query;
        }

        #endregion HQL

        #region SQL

        /// <summary>
        /// Runs the native SQL as a write and returns the affected row count as the database
        /// reports it. There is no credentials form, so the caller must pass a connected session.
        /// </summary>
        public int ExecuteSQLQuery(DBSession s, string sql)
        {
            return RunInSession(s, delegate(ISession session) { return session.CreateSQLQuery(sql).ExecuteUpdate(); });
        }

        public TResult ExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteSQLQueryAsUniqueResult<TResult>(s, sql); });
        }

        /// <summary>
        /// The first row (its value, when the query selects one column) as TResult;
        /// default(TResult) when there is no row.
        /// </summary>
        public TResult ExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql)
        {
            // Reuses the list form, so every row is fetched although only the first is used. For
            // example, a COUNT query whose driver returns a long, asked for as int, is not an int,
            // so it goes through QueryResultHelper.GetValue<int>.
            IList rows = ExecuteSQLQueryAsCollection(s, sql);
            return rows.Count == 0 ? default(TResult) : ConvertValue<TResult>(rows[0]);
        }

        /// <summary>
        /// Each row as an IDictionary of its values by column alias.
        /// </summary>
        public IList ExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql)
        {
            return RunInSession(s, delegate(ISession session) { return session.CreateSQLQuery(sql).SetResultTransformer(Transformers.AliasToEntityMap).List(); });
        }

        /// <summary>
        /// The SQL must select every mapped column of T.
        /// </summary>
        public IList<T> ExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql)
        {
            // AddEntity maps the result columns onto T's mapping, so the loaded objects are
            // attached to the session just like objects loaded through HQL.
            return RunInSession(s, delegate(ISession session) { return session.CreateSQLQuery(sql).AddEntity(typeof(T)).List<T>(); });
        }

        public IList ExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteSQLQueryAsCollection(s, sql); });
        }

        /// <summary>
        /// Each row as an object[], or as its value when the query selects one column.
        /// </summary>
        public IList ExecuteSQLQueryAsCollection(DBSession s, string sql)
        {
            return RunInSession(s, delegate(ISession session) { return session.CreateSQLQuery(sql).List(); });
        }

        /// <summary>
        /// Each row's value converted to TResult.
        /// </summary>
        public IList<TResult> ExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql)
        {
            // The list is filled eagerly. An empty result gives an empty list, not null.
            List<TResult> results = new List<TResult>();
            foreach (object row in ExecuteSQLQueryAsCollection(s, sql))
            {
                // With a multi-column query each row is an object[], and it is passed to
                // ConvertValue whole.
                results.Add(ConvertValue<TResult>(row));
            }
            return results;
        }

        /// <summary>
        /// A value as TResult: as it is when it is one already, else converted, so that a
        /// database's choice of numeric type does not matter.
        /// </summary>
        private static TResult ConvertValue<TResult>(object value)
        {
            // The test also succeeds for a subtype of TResult, and fails for null. For example, a
            // decimal 5 asked for as decimal returns as is; an int 5 asked for as long is not a
            // long, so it goes to QueryResultHelper.GetValue<long>.
            if (value is TResult)
            {
                return (TResult)value;
            }
            return QueryResultHelper.GetValue<TResult>(value);
        }

        public DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false)
        {
            return ExecuteSQLQueryAsDataSet(credentials, sql, new string[] { tableName }, convertUtcToLocal);
        }

        public DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false)
        {
            return ExecuteSQLQueryAsDataSet(s, sql, new string[] { tableName }, convertUtcToLocal);
        }

        public DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            // The credentials form runs the DBSession form in a one-time session. The DataSet is
            // complete before that session is flushed and closed.
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteSQLQueryAsDataSet(s, sql, tables, convertUtcToLocal); });
        }

        /// <summary>
        /// Each result set fills a BrariVanDataTable named by tables, in order; with
        /// convertUtcToLocal, DateTime values are converted by ToLocalDateTime.
        /// </summary>
        public DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            // The connection is the root session's, so a child's command runs on its parent's
            // connection. A disconnected session fails here, before the try.
            IDbConnection connection = GetConnection(s);
            try
            {
                DataSet dataSet = new DataSet();
                // The tables are created and added before loading so that DataSet.Load fills them
                // by position: the first result set goes into tables[0], the second into
                // tables[1], and so on.
                DataTable[] dataTables = new DataTable[tables.Length];
                for (int i = 0; i < tables.Length; i++)
                {
                    dataTables[i] = new BrariVanDataTable();
                    dataTables[i].TableName = tables[i];
                    dataSet.Tables.Add(dataTables[i]);
                }
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // NonProviderCommandTimeout is set from DefaultCommandTimeout when the session
                    // opens. It applies here because this command does not pass through
                    // NHibernate's own timeout.
                    command.CommandTimeout = s.NonProviderCommandTimeout;
                    // ADO.NET providers such as SqlClient reject a command on a connection that
                    // has an open transaction unless the command is attached to that transaction.
                    Enlist(s, command);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // OverwriteChanges leaves the loaded rows Unchanged, with their current
                        // and original values both taken from the reader.
                        dataSet.Load(reader, LoadOption.OverwriteChanges, dataTables);
                    }
                }
                // The conversion runs on the filled tables after the reader has closed, and only
                // on request. Otherwise DateTime values stay as the database returned them.
                if (convertUtcToLocal)
                {
                    ConvertToLocal(dataSet);
                }
                return dataSet;
            }
            catch (Exception e)
            {
                // Failures from the command or the load are converted here. A BaseException passes
                // through ConvertException unchanged.
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
        }

        private void ConvertToLocal(DataSet dataSet)
        {
            // Every DateTime column of every table is walked, and each non-null value is rewritten
            // with ToLocalDateTime.
            foreach (DataTable table in dataSet.Tables)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (column.DataType == typeof(DateTime))
                    {
                        // Load can mark columns read-only from the reader's schema. Writing to
                        // such a column would throw ReadOnlyException, so the flag is cleared
                        // first.
                        column.ReadOnly = false;
                        foreach (DataRow row in table.Rows)
                        {
                            // DBNull values fail this test and are left as they are.
                            if (row[column] is DateTime)
                            {
                                row[column] = ToLocalDateTime((DateTime)row[column]);
                            }
                        }
                    }
                }
                // AcceptChanges makes the rows Unchanged again, so the conversion does not appear
                // as pending edits if the DataSet is later saved through an adapter.
                table.AcceptChanges();
            }
        }

        #endregion SQL

        #region Procedures

        public object ExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return ExecuteProcedure(s, name, returnParameterName, parameters); });
        }

        /// <summary>
        /// Runs the procedure (or function, with a Return parameter) on the session's connection
        /// and transaction, writes the output values back into the DBParameters and returns the
        /// value of the one named returnParameterName.
        /// </summary>
        public object ExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true)
        {
            // RequireConnected runs before the try, so a disconnected session fails outside the
            // exception conversion.
            SessionEntry entry = RequireConnected(GetEntry(s));
            try
            {
                // When setSecurityContext is false, SetSecurityContext is not called before the
                // procedure runs. The credentials form always leaves it at true.
                if (setSecurityContext)
                {
                    SetSecurityContext(entry);
                }
                RunProcedure(entry, name, parameters);
                object returnValue = null;
                if (parameters != null)
                {
                    // Each element is cast to DBParameter, and every element is checked, so the
                    // last one with the matching name wins. With no match, or with null
                    // parameters, the result is null. A Return parameter's value was already
                    // written back by RunProcedure, so naming it here returns the function's
                    // result.
                    foreach (DBParameter parameter in parameters)
                    {
                        if (parameter.Name == returnParameterName)
                        {
                            returnValue = parameter.Value;
                        }
                    }
                }
                return returnValue;
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
        }

        /// <summary>
        /// Runs a stored procedure with the DBParameters on the session's connection, in its
        /// transaction if one is active, and writes the output values back into them.
        /// </summary>
        private static void RunProcedure(SessionEntry entry, string name, IList parameters)
        {
            // Root.Connection is used so that a child session runs on its parent's connection.
            using (IDbCommand command = entry.Root.Connection.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = DatabaseDialectHelper.NormalizeStoredProcedureOrFunctionName(name);
                command.CommandTimeout = entry.DBSession.NonProviderCommandTimeout;
                Enlist(entry.DBSession, command);
                // commandParameters holds the created parameters in the same order as parameters,
                // so index i in the write-back loop refers to the same DBParameter.
                List<IDbDataParameter> commandParameters = new List<IDbDataParameter>();
                if (parameters != null)
                {
                    foreach (DBParameter parameter in parameters)
                    {
                        IDbDataParameter commandParameter = command.CreateParameter();
                        commandParameter.ParameterName = DatabaseDialectHelper.NormalizeStoredProcedureParameter(parameter.Name);
                        commandParameter.Direction = ToDirection(parameter.ParameterType);
                        // A null input is sent as DBNull.Value, because ADO.NET providers treat a
                        // null Value as a parameter that was not supplied.
                        commandParameter.Value = parameter.Value ?? DBNull.Value;
                        commandParameter.Size = parameter.Size;
                        command.Parameters.Add(commandParameter);
                        commandParameters.Add(commandParameter);
                    }
                }
                // Output and return values are filled only once the command has finished, so they
                // are read after ExecuteNonQuery.
                command.ExecuteNonQuery();
                for (int i = 0; i < commandParameters.Count; i++)
                {
                    // Input parameters are skipped, and DBNull comes back as null. For example, an
                    // InOut parameter sent as 5 and set to DBNull by the procedure ends with Value
                    // null.
                    if (commandParameters[i].Direction != ParameterDirection.Input)
                    {
                        ((DBParameter)parameters[i]).Value = commandParameters[i].Value == DBNull.Value ? null : commandParameters[i].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Out, InOut and Return each map to their ADO.NET direction. Every other value becomes
        /// Input.
        /// </summary>
        private static ParameterDirection ToDirection(DBParameterType type)
        {
            if (type == DBParameterType.Out)
            {
                return ParameterDirection.Output;
            }
            if (type == DBParameterType.InOut)
            {
                return ParameterDirection.InputOutput;
            }
            if (type == DBParameterType.Return)
            {
                return ParameterDirection.ReturnValue;
            }
            return ParameterDirection.Input;
        }

        #endregion Procedures

        #region Generated Ids

        /// <summary>
        /// tableIdentifier names the mapped class, by its full or its imported (short) name.
        /// </summary>
        public int GetNextGeneratedId(DBSession session, string tableIdentifier)
        {
            // The cast relies on NHibernate sessions also implementing ISessionImplementor. It
            // runs before the try, so a disconnected session is not reported as
            // GenerateIdentifierError.
            ISessionImplementor sessionImplementor = (ISessionImplementor)GetConnectedSession(session);
            try
            {
                ISessionFactoryImplementor factory = sessionImplementor.Factory;
                // GetImportedClassName turns a short imported name into the full one, and a full
                // name passes through unchanged. GetImplementors then lists the entity names for
                // that class, and the first is used. An unknown name gives an empty array, and the
                // index throws, which is reported as GenerateIdentifierError.
                string[] entityNames = factory.GetImplementors(factory.GetImportedClassName(tableIdentifier));
                IEntityPersister persister = factory.GetEntityPersister(entityNames[0]);
                // Generate receives the session and no entity object. Convert.ToInt32 turns a long
                // or decimal identifier into an int; a value outside int range throws
                // OverflowException, which is wrapped as GenerateIdentifierError.
                return Convert.ToInt32(persister.IdentifierGenerator.Generate(sessionImplementor, null));
            }
            catch (Exception e)
            {
                throw new DataAccessException(e, DataAccessErrorCode.GenerateIdentifierError, tableIdentifier);
            }
        }

        #endregion Generated Ids
    }
}
