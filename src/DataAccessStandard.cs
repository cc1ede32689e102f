/*
 * Runs each data-access call of its base class between two calls on an optional observer, and
 * supplies the base with a delegator object built from a type name read from deployment
 * configuration. The constructor resolves that type once per process into a static field and
 * creates a new delegator for each instance. OnInit then hands the same initialization data to the
 * base and to that delegator. Every other override forwards to the same base overload and returns
 * its result unchanged. The observer is never given a result, only the inputs, and an exception
 * from a Pre hook stops the call before the base runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;
using BrariVan.Utility.Common;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// The DataAccess that DataAccessFactory creates: its SecureDelegator is an instance of the
    /// configured implementation class, and the configured observer hears a Pre hook before and a
    /// Post hook after every visible call, with the call's own arguments. A call that throws
    /// raises no Post hook. Creating one is cheap: the provider state lives in the delegator
    /// class, not in an instance.
    /// </summary>
    public class DataAccessStandard : DataAccessInterceptor
    {
        /// <summary>
        /// Holds the resolved delegator type for all instances in the process. Nothing here resets
        /// it, so a change to ImplementationClass after the first construction has no effect until
        /// the process restarts.
        /// </summary>
        private static Type _secureDelegatorType;

        /// <summary>
        /// The constructor must finish before any overridden operation is used, because it assigns
        /// the SecureDelegator that the instance carries.
        /// </summary>
        public DataAccessStandard()
        {
            // Only a construction that finds the field empty reads the configuration; every later
            // one skips straight to creating an instance.
            if (_secureDelegatorType == null)
            {
                // With throwOnError set to true, an unresolvable name throws instead of returning
                // null. The field then stays null and the next construction tries again. A type
                // outside the calling assembly and the core library needs an assembly-qualified
                // name for Type.GetType to find it.
                _secureDelegatorType = Type.GetType(DataAccess.ConfigurationManager.DeploymentSpec.ImplementationClass, true);
            }
            // Activator.CreateInstance needs a public parameterless constructor on the configured
            // type. The cast throws InvalidCastException if that type does not implement
            // IDataAccessSecureDelegator. Each DataAccessStandard gets its own delegator object;
            // only the Type is shared.
            SecureDelegator = (IDataAccessSecureDelegator)Activator.CreateInstance(_secureDelegatorType);
        }

        /// <summary>
        /// Raises no observer hooks, unlike every other override here.
        /// </summary>
        public override void OnInit(Object initData)
        {
            // The base is initialized first and the delegator second, with the same initData
            // reference. If the base call throws, the delegator is left uninitialized.
            base.OnInit(initData);
            SecureDelegator.OnInit(initData);
        }

        /// <summary>
        /// Storing the base result in a local lets the Post hook run before the value is returned,
        /// so the observer hears of completion before the caller gets the object.
        /// </summary>
        public override object CreateObject(SecurityCredentials credentials, object o)
        {
            // With no observer set, the null-conditional call does nothing and the method is a
            // plain forward to the base.
            Observer?.PreCreateObject(credentials, o);
            object result = base.CreateObject(credentials, o);
            // The Post hook receives the input o, not the created result, so the observer cannot
            // see what the base produced.
            Observer?.PostCreateObject(credentials, o);
            return result;
        }

        /// <summary>
        /// Same sequence as the credentials form. The session argument makes the session overload
        /// of each hook be chosen, so an observer tells the two entry points apart by overload.
        /// </summary>
        public override object CreateObject(DBSession s, object o)
        {
            Observer?.PreCreateObject(s, o);
            object result = base.CreateObject(s, o);
            Observer?.PostCreateObject(s, o);
            return result;
        }

        /// <summary>
        /// The observer gets separate CreateAndLoad hooks, so these calls do not raise the
        /// CreateObject hooks.
        /// </summary>
        public override object CreateAndLoadObject(SecurityCredentials credentials, object o)
        {
            Observer?.PreCreateAndLoadObject(credentials, o);
            object result = base.CreateAndLoadObject(credentials, o);
            Observer?.PostCreateAndLoadObject(credentials, o);
            return result;
        }

        public override object CreateAndLoadObject(DBSession s, object o)
        {
            Observer?.PreCreateAndLoadObject(s, o);
            object result = base.CreateAndLoadObject(s, o);
            Observer?.PostCreateAndLoadObject(s, o);
            return result;
        }

        /// <summary>
        /// A void operation, so nothing is held between the base call and the Post hook.
        /// </summary>
        public override void PersistObject(SecurityCredentials credentials, object o)
        {
            // If this hook throws, the base persist is never attempted.
            Observer?.PrePersistObject(credentials, o);
            base.PersistObject(credentials, o);
            // The Post hook gets the same o reference the base received, so any change the base
            // made to that object is visible to the observer.
            Observer?.PostPersistObject(credentials, o);
        }

        public override void PersistObject(DBSession s, object o)
        {
            Observer?.PrePersistObject(s, o);
            base.PersistObject(s, o);
            Observer?.PostPersistObject(s, o);
        }

        /// <summary>
        /// The observer sees only type and id. A null or missing result from the base cannot be
        /// told apart from a found object by the hooks.
        /// </summary>
        public override object RetrieveObject(SecurityCredentials credentials, Type type, object id)
        {
            Observer?.PreRetrieveObject(credentials, type, id);
            object result = base.RetrieveObject(credentials, type, id);
            Observer?.PostRetrieveObject(credentials, type, id);
            return result;
        }

        public override object RetrieveObject(DBSession s, Type type, object id)
        {
            Observer?.PreRetrieveObject(s, type, id);
            object result = base.RetrieveObject(s, type, id);
            Observer?.PostRetrieveObject(s, type, id);
            return result;
        }

        /// <summary>
        /// The lockIdentifier reaches both hooks and the base unchanged and raises a separate
        /// four-argument hook overload, not the plain retrieve hooks.
        /// </summary>
        public override object RetrieveObject(SecurityCredentials credentials, Type type, object id, string lockIdentifier)
        {
            Observer?.PreRetrieveObject(credentials, type, id, lockIdentifier);
            object result = base.RetrieveObject(credentials, type, id, lockIdentifier);
            Observer?.PostRetrieveObject(credentials, type, id, lockIdentifier);
            return result;
        }

        public override object RetrieveObject(DBSession s, Type type, object id, string lockIdentifier)
        {
            Observer?.PreRetrieveObject(s, type, id, lockIdentifier);
            object result = base.RetrieveObject(s, type, id, lockIdentifier);
            Observer?.PostRetrieveObject(s, type, id, lockIdentifier);
            return result;
        }

        /// <summary>
        /// Only a session form is overridden here.
        /// </summary>
        public override void RefreshObject(DBSession s, object o)
        {
            Observer?.PreRefreshObject(s, o);
            base.RefreshObject(s, o);
            Observer?.PostRefreshObject(s, o);
        }

        /// <summary>
        /// Takes the same type and id pair as the plain retrieve overloads. Nothing links it to an
        /// earlier locked retrieve; the observer sees it as an independent call.
        /// </summary>
        public override void UnlockObject(SecurityCredentials credentials, Type type, object id)
        {
            Observer?.PreUnlockObject(credentials, type, id);
            base.UnlockObject(credentials, type, id);
            Observer?.PostUnlockObject(credentials, type, id);
        }

        public override void UnlockObject(DBSession s, Type type, object id)
        {
            Observer?.PreUnlockObject(s, type, id);
            base.UnlockObject(s, type, id);
            Observer?.PostUnlockObject(s, type, id);
        }

        /// <summary>
        /// Each RetrieveObjects overload calls the hook overload of matching shape, so an observer
        /// that only implements one shape hears nothing from the others.
        /// </summary>
        public override IList RetrieveObjects(SecurityCredentials credentials, Type type)
        {
            Observer?.PreRetrieveObjects(credentials, type);
            IList result = base.RetrieveObjects(credentials, type);
            Observer?.PostRetrieveObjects(credentials, type);
            return result;
        }

        public override IList RetrieveObjects(DBSession s, Type type)
        {
            Observer?.PreRetrieveObjects(s, type);
            IList result = base.RetrieveObjects(s, type);
            Observer?.PostRetrieveObjects(s, type);
            return result;
        }

        /// <summary>
        /// The parameters and orders lists are passed by reference to the Pre hook, the base and
        /// the Post hook in turn. A change made by any one of them is seen by the ones after it.
        /// </summary>
        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders)
        {
            Observer?.PreRetrieveObjects(credentials, type, parameters, orders);
            IList result = base.RetrieveObjects(credentials, type, parameters, orders);
            Observer?.PostRetrieveObjects(credentials, type, parameters, orders);
            return result;
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, IList orders)
        {
            Observer?.PreRetrieveObjects(s, type, parameters, orders);
            IList result = base.RetrieveObjects(s, type, parameters, orders);
            Observer?.PostRetrieveObjects(s, type, parameters, orders);
            return result;
        }

        /// <summary>
        /// pageSize is not checked here, so zero or negative values reach the observer and the base
        /// as given.
        /// </summary>
        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize)
        {
            Observer?.PreRetrieveObjects(credentials, type, parameters, orders, pageSize);
            IList result = base.RetrieveObjects(credentials, type, parameters, orders, pageSize);
            Observer?.PostRetrieveObjects(credentials, type, parameters, orders, pageSize);
            return result;
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize)
        {
            Observer?.PreRetrieveObjects(s, type, parameters, orders, pageSize);
            IList result = base.RetrieveObjects(s, type, parameters, orders, pageSize);
            Observer?.PostRetrieveObjects(s, type, parameters, orders, pageSize);
            return result;
        }

        /// <summary>
        /// pageNum is likewise forwarded without range checks. For example, pageSize 20 and pageNum
        /// 3 arrive at both hooks and the base as exactly 20 and 3.
        /// </summary>
        public override IList RetrieveObjects(SecurityCredentials credentials, Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            Observer?.PreRetrieveObjects(credentials, type, parameters, orders, pageSize, pageNum);
            IList result = base.RetrieveObjects(credentials, type, parameters, orders, pageSize, pageNum);
            Observer?.PostRetrieveObjects(credentials, type, parameters, orders, pageSize, pageNum);
            return result;
        }

        public override IList RetrieveObjects(DBSession s, Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            Observer?.PreRetrieveObjects(s, type, parameters, orders, pageSize, pageNum);
            IList result = base.RetrieveObjects(s, type, parameters, orders, pageSize, pageNum);
            Observer?.PostRetrieveObjects(s, type, parameters, orders, pageSize, pageNum);
            return result;
        }

        /// <summary>
        /// The ids list goes to all three calls as one instance. An empty list is not
        /// short-circuited; the hooks and the base still run.
        /// </summary>
        public override IList RetrieveObjects(DBSession s, Type type, List<int> ids)
        {
            Observer?.PreRetrieveObjects(s, type, ids);
            IList result = base.RetrieveObjects(s, type, ids);
            Observer?.PostRetrieveObjects(s, type, ids);
            return result;
        }

        /// <summary>
        /// batchSize is forwarded unchecked, as in the other numeric overloads.
        /// </summary>
        public override IList RetrieveObjects(DBSession s, Type type, List<int> ids, int batchSize)
        {
            Observer?.PreRetrieveObjects(s, type, ids, batchSize);
            IList result = base.RetrieveObjects(s, type, ids, batchSize);
            Observer?.PostRetrieveObjects(s, type, ids, batchSize);
            return result;
        }

        /// <summary>
        /// Update calls raise their own Pre and Post hooks, distinct from the persist hooks.
        /// </summary>
        public override void UpdateObject(SecurityCredentials credentials, object o)
        {
            Observer?.PreUpdateObject(credentials, o);
            base.UpdateObject(credentials, o);
            Observer?.PostUpdateObject(credentials, o);
        }

        public override void UpdateObject(DBSession s, object o)
        {
            Observer?.PreUpdateObject(s, o);
            base.UpdateObject(s, o);
            Observer?.PostUpdateObject(s, o);
        }

        public override void DeleteObject(SecurityCredentials credentials, object o)
        {
            Observer?.PreDeleteObject(credentials, o);
            base.DeleteObject(credentials, o);
            Observer?.PostDeleteObject(credentials, o);
        }

        public override void DeleteObject(DBSession s, object o)
        {
            Observer?.PreDeleteObject(s, o);
            base.DeleteObject(s, o);
            Observer?.PostDeleteObject(s, o);
        }

        /// <summary>
        /// The hql string is not inspected or altered here. The observer receives exactly the text
        /// the base will run.
        /// </summary>
        public override void DeleteObjects(SecurityCredentials credentials, string hql)
        {
            Observer?.PreDeleteObjects(credentials, hql);
            base.DeleteObjects(credentials, hql);
            Observer?.PostDeleteObjects(credentials, hql);
        }

        public override void DeleteObjects(DBSession s, string hql)
        {
            Observer?.PreDeleteObjects(s, hql);
            base.DeleteObjects(s, hql);
            Observer?.PostDeleteObjects(s, hql);
        }

        /// <summary>
        /// The base may return a different object than o. The Post hook still receives only o, so
        /// the observer cannot see which instance the caller ends up holding.
        /// </summary>
        public override object Merge(DBSession s, object o)
        {
            Observer?.PreMerge(s, o);
            object result = base.Merge(s, o);
            Observer?.PostMerge(s, o);
            return result;
        }

        public override void Attach(DBSession s, object o)
        {
            Observer?.PreAttach(s, o);
            base.Attach(s, o);
            Observer?.PostAttach(s, o);
        }

        /// <summary>
        /// The same IEnumerable is handed to the Pre hook, the base and the Post hook. If it is a
        /// lazily evaluated sequence, each of them that enumerates it runs the sequence again.
        /// </summary>
        public override void Attach(DBSession s, IEnumerable objects)
        {
            Observer?.PreAttach(s, objects);
            base.Attach(s, objects);
            Observer?.PostAttach(s, objects);
        }

        public override void Detach(DBSession s, object o)
        {
            Observer?.PreDetach(s, o);
            base.Detach(s, o);
            Observer?.PostDetach(s, o);
        }

        /// <summary>
        /// Mirrors the Attach sequence, with the same caveat for lazily evaluated sequences.
        /// </summary>
        public override void Detach(DBSession s, IEnumerable objects)
        {
            Observer?.PreDetach(s, objects);
            base.Detach(s, objects);
            Observer?.PostDetach(s, objects);
        }

        /// <summary>
        /// The Post hook receives the same session after the base clear has returned.
        /// </summary>
        public override void Clear(DBSession s)
        {
            Observer?.PreClear(s);
            base.Clear(s);
            Observer?.PostClear(s);
        }

        /// <summary>
        /// The integer from the base is returned unchanged and is not passed to the Post hook.
        /// </summary>
        public override int BatchUpdate(SecurityCredentials credentials, string sql, Type type)
        {
            Observer?.PreBatchUpdate(credentials, sql, type);
            int result = base.BatchUpdate(credentials, sql, type);
            Observer?.PostBatchUpdate(credentials, sql, type);
            return result;
        }

        public override int BatchUpdate(DBSession s, string sql, Type type)
        {
            Observer?.PreBatchUpdate(s, sql, type);
            int result = base.BatchUpdate(s, sql, type);
            Observer?.PostBatchUpdate(s, sql, type);
            return result;
        }

        /// <summary>
        /// The procedure name, return parameter name and parameter list reach both hooks exactly as
        /// the base receives them.
        /// </summary>
        public override object ExecuteProcedure(SecurityCredentials credentials, string name , string returnParameterName, IList parameters)
        {
            Observer?.PreExecuteProcedure(credentials, name, returnParameterName, parameters);
            object result = base.ExecuteProcedure(credentials, name, returnParameterName, parameters);
            Observer?.PostExecuteProcedure(credentials, name, returnParameterName, parameters);
            return result;
        }

        /// <summary>
        /// This override declares its own default of true for setSecurityContext. C# takes a
        /// default value from the declaration the caller compiled against, so a call through a
        /// base-typed reference uses the base's default instead.
        /// </summary>
        public override object ExecuteProcedure(DBSession s, string name , string returnParameterName, IList parameters, bool setSecurityContext = true)
        {
            Observer?.PreExecuteProcedure(s, name, returnParameterName, parameters, setSecurityContext);
            object result = base.ExecuteProcedure(s, name, returnParameterName, parameters, setSecurityContext);
            Observer?.PostExecuteProcedure(s, name, returnParameterName, parameters, setSecurityContext);
            return result;
        }

        /// <summary>
        /// The parms list is shared by reference between the hooks and the base, as in the other
        /// list-taking overloads.
        /// </summary>
        public override IList ExecuteQuery(SecurityCredentials credentials, string queryString, IList parms)
        {
            Observer?.PreExecuteQuery(credentials, queryString, parms);
            IList result = base.ExecuteQuery(credentials, queryString, parms);
            Observer?.PostExecuteQuery(credentials, queryString, parms);
            return result;
        }

        public override IList ExecuteQuery(DBSession s, string queryString, IList parms)
        {
            Observer?.PreExecuteQuery(s, queryString, parms);
            IList result = base.ExecuteQuery(s, queryString, parms);
            Observer?.PostExecuteQuery(s, queryString, parms);
            return result;
        }

        /// <summary>
        /// Returns the base's integer untouched; the observer sees only the SQL text.
        /// </summary>
        public override int ExecuteSQLQuery(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQuery(s, sql);
            int result = base.ExecuteSQLQuery(s, sql);
            Observer?.PostExecuteSQLQuery(s, sql);
            return result;
        }

        /// <summary>
        /// T appears only in the return type, so it cannot be inferred from (s, sql). The hooks are
        /// therefore called with an explicit &lt;T&gt; to get the same type argument as the base.
        /// </summary>
        public override T ExecuteSQLQueryAsUniqueResult<T>(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQueryAsUniqueResult<T>(s, sql);
            T result = base.ExecuteSQLQueryAsUniqueResult<T>(s, sql);
            Observer?.PostExecuteSQLQueryAsUniqueResult<T>(s, sql);
            return result;
        }

        /// <summary>
        /// Same explicit type argument as the session form, routed to the credentials overload of
        /// each hook.
        /// </summary>
        public override T ExecuteSQLQueryAsUniqueResult<T>(SecurityCredentials credentials, string sql)
        {
            Observer?.PreExecuteSQLQueryAsUniqueResult<T>(credentials, sql);
            T result = base.ExecuteSQLQueryAsUniqueResult<T>(credentials, sql);
            Observer?.PostExecuteSQLQueryAsUniqueResult<T>(credentials, sql);
            return result;
        }

        /// <summary>
        /// Unlike the generic forms, no type argument is involved; the observer receives only the
        /// session and SQL.
        /// </summary>
        public override IList ExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQueryAsCollectionWithAliases(s, sql);
            IList result = base.ExecuteSQLQueryAsCollectionWithAliases(s, sql);
            Observer?.PostExecuteSQLQueryAsCollectionWithAliases(s, sql);
            return result;
        }

        /// <summary>
        /// The explicit &lt;T&gt; again passes the caller's entity type through to both hooks,
        /// since it cannot be inferred from the arguments.
        /// </summary>
        public override IList<T> ExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQueryAsEntityCollection<T>(s, sql);
            IList<T> result = base.ExecuteSQLQueryAsEntityCollection<T>(s, sql);
            Observer?.PostExecuteSQLQueryAsEntityCollection<T>(s, sql);
            return result;
        }

        public override IList ExecuteSQLQueryAsCollection(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQueryAsCollection(s, sql);
            IList result = base.ExecuteSQLQueryAsCollection(s, sql);
            Observer?.PostExecuteSQLQueryAsCollection(s, sql);
            return result;
        }

        public override IList ExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql)
        {
            Observer?.PreExecuteSQLQueryAsCollection(credentials, sql);
            IList result = base.ExecuteSQLQueryAsCollection(credentials, sql);
            Observer?.PostExecuteSQLQueryAsCollection(credentials, sql);
            return result;
        }

        /// <summary>
        /// The type parameter is named TResult here but is passed through to the hooks the same way
        /// T is elsewhere.
        /// </summary>
        public override IList<TResult> ExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql)
        {
            Observer?.PreExecuteSQLQueryAsCollection<TResult>(s, sql);
            IList<TResult> result = base.ExecuteSQLQueryAsCollection<TResult>(s, sql);
            Observer?.PostExecuteSQLQueryAsCollection<TResult>(s, sql);
            return result;
        }

        /// <summary>
        /// convertUtcToLocal defaults to false in this declaration. The flag value actually used is
        /// forwarded to both hooks and the base, so the observer can see whether conversion was
        /// requested.
        /// </summary>
        public override DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false)
        {
            Observer?.PreExecuteSQLQueryAsDataSet(s, sql, tableName, convertUtcToLocal);
            DataSet result = base.ExecuteSQLQueryAsDataSet(s, sql, tableName, convertUtcToLocal);
            Observer?.PostExecuteSQLQueryAsDataSet(s, sql, tableName, convertUtcToLocal);
            return result;
        }

        public override DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false)
        {
            Observer?.PreExecuteSQLQueryAsDataSet(credentials, sql, tableName, convertUtcToLocal);
            DataSet result = base.ExecuteSQLQueryAsDataSet(credentials, sql, tableName, convertUtcToLocal);
            Observer?.PostExecuteSQLQueryAsDataSet(credentials, sql, tableName, convertUtcToLocal);
            return result;
        }

        /// <summary>
        /// The tables array is one shared reference. If the base writes into it, the Post hook sees
        /// the altered contents.
        /// </summary>
        public override DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            Observer?.PreExecuteSQLQueryAsDataSet(s, sql, tables, convertUtcToLocal);
            DataSet result = base.ExecuteSQLQueryAsDataSet(s, sql, tables, convertUtcToLocal);
            Observer?.PostExecuteSQLQueryAsDataSet(s, sql, tables, convertUtcToLocal);
            return result;
        }

        public override DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false)
        {
            Observer?.PreExecuteSQLQueryAsDataSet(credentials, sql, tables, convertUtcToLocal);
            DataSet result = base.ExecuteSQLQueryAsDataSet(credentials, sql, tables, convertUtcToLocal);
            Observer?.PostExecuteSQLQueryAsDataSet(credentials, sql, tables, convertUtcToLocal);
            return result;
        }

        /// <summary>
        /// The queryName is passed as given; any lookup of the named query happens in the base,
        /// after the Pre hook.
        /// </summary>
        public override IList ExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms)
        {
            Observer?.PreExecuteNamedQuery(credentials, queryName, parms);
            IList result = base.ExecuteNamedQuery(credentials, queryName, parms);
            Observer?.PostExecuteNamedQuery(credentials, queryName, parms);
            return result;
        }

        public override IList ExecuteNamedQuery(DBSession s, string queryName, IList parms)
        {
            Observer?.PreExecuteNamedQuery(s, queryName, parms);
            IList result = base.ExecuteNamedQuery(s, queryName, parms);
            Observer?.PostExecuteNamedQuery(s, queryName, parms);
            return result;
        }

        /// <summary>
        /// The generated id is returned to the caller but not given to the Post hook, which sees
        /// only the session and table identifier.
        /// </summary>
        public override int GetNextGeneratedId(DBSession session, string tableIdentifier)
        {
            Observer?.PreGetNextGeneratedId(session, tableIdentifier);
            int result = base.GetNextGeneratedId(session, tableIdentifier);
            Observer?.PostGetNextGeneratedId(session, tableIdentifier);
            return result;
        }

        /// <summary>
        /// The new session is not passed to the Post hook, so the observer cannot tell which
        /// session this call opened.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials)
        {
            Observer?.PreOpenSession(credentials);
            DBSession result = base.OpenSession(credentials);
            Observer?.PostOpenSession(credentials);
            return result;
        }

        public override DBSession OpenSystemSession(SecurityCredentials credentials)
        {
            Observer?.PreOpenSystemSession(credentials);
            DBSession result = base.OpenSystemSession(credentials);
            Observer?.PostOpenSystemSession(credentials);
            return result;
        }

        /// <summary>
        /// A ConnectionType argument selects a separate two-argument hook overload from the plain
        /// system-session form.
        /// </summary>
        public override DBSession OpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType)
        {
            Observer?.PreOpenSystemSession(credentials, connectionType);
            DBSession result = base.OpenSystemSession(credentials, connectionType);
            Observer?.PostOpenSystemSession(credentials, connectionType);
            return result;
        }

        /// <summary>
        /// The oneTimeUse flag reaches both hooks and the base unchanged.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse)
        {
            Observer?.PreOpenSession(credentials, oneTimeUse);
            DBSession result = base.OpenSession(credentials, oneTimeUse);
            Observer?.PostOpenSession(credentials, oneTimeUse);
            return result;
        }

        /// <summary>
        /// The connectionString is handed to both hooks as given, so an observer sees its full
        /// text.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString)
        {
            Observer?.PreOpenSession(credentials, oneTimeUse, connectionString);
            DBSession result = base.OpenSession(credentials, oneTimeUse, connectionString);
            Observer?.PostOpenSession(credentials, oneTimeUse, connectionString);
            return result;
        }

        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType)
        {
            Observer?.PreOpenSession(credentials, oneTimeUse, connectionType);
            DBSession result = base.OpenSession(credentials, oneTimeUse, connectionType);
            Observer?.PostOpenSession(credentials, oneTimeUse, connectionType);
            return result;
        }

        /// <summary>
        /// The parent session is passed to the hooks by reference. As with the other
        /// session-opening overloads, the child session that is returned is not.
        /// </summary>
        public override DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent)
        {
            Observer?.PreOpenSession(credentials, oneTimeUse, connectionType, parent);
            DBSession result = base.OpenSession(credentials, oneTimeUse, connectionType, parent);
            Observer?.PostOpenSession(credentials, oneTimeUse, connectionType, parent);
            return result;
        }

        /// <summary>
        /// The Post hook runs after the base has returned and receives the same session object. If
        /// the base throws, no Post hook is raised for the close.
        /// </summary>
        public override void CloseSession(DBSession s)
        {
            Observer?.PreCloseSession(s);
            base.CloseSession(s);
            Observer?.PostCloseSession(s);
        }

        /// <summary>
        /// performFlush is forwarded unchanged. The observer gets a separate two-argument hook, so
        /// it can tell this form from the plain close.
        /// </summary>
        public override void CloseSession(DBSession s, bool performFlush)
        {
            Observer?.PreCloseSession(s, performFlush);
            base.CloseSession(s, performFlush);
            Observer?.PostCloseSession(s, performFlush);
        }

        /// <summary>
        /// Connect and Disconnect raise separate hook pairs. Nothing here checks that they are
        /// called in matching order.
        /// </summary>
        public override void Connect(DBSession s)
        {
            Observer?.PreConnect(s);
            base.Connect(s);
            Observer?.PostConnect(s);
        }

        public override void Disconnect(DBSession s)
        {
            Observer?.PreDisconnect(s);
            base.Disconnect(s);
            Observer?.PostDisconnect(s);
        }

        /// <summary>
        /// Takes no session and no credentials. The only input the observer sees is the connection
        /// string itself.
        /// </summary>
        public override IDbConnection GetConnection(string connectionString)
        {
            Observer?.PreGetConnection(connectionString);
            IDbConnection result = base.GetConnection(connectionString);
            Observer?.PostGetConnection(connectionString);
            return result;
        }

        /// <summary>
        /// Returns whatever connection the base gives for the session; the observer is not told
        /// which connection that is.
        /// </summary>
        public override IDbConnection GetConnection(DBSession s)
        {
            Observer?.PreGetConnection(s);
            IDbConnection result = base.GetConnection(s);
            Observer?.PostGetConnection(s);
            return result;
        }

        /// <summary>
        /// The connection and SQL go to the hooks before and after the base builds the adapter. The
        /// adapter itself is not passed to the observer.
        /// </summary>
        public override IDataAdapter GetDataAdapter(IDbConnection connection, string sql)
        {
            Observer?.PreGetDataAdapter(connection, sql);
            IDataAdapter result = base.GetDataAdapter(connection, sql);
            Observer?.PostGetDataAdapter(connection, sql);
            return result;
        }

        /// <summary>
        /// The key is passed to the hooks as given; a null or unknown key is handled, if at all, by
        /// the base.
        /// </summary>
        public override DBSession GetSession(String key)
        {
            Observer?.PreGetSession(key);
            DBSession result = base.GetSession(key);
            Observer?.PostGetSession(key);
            return result;
        }

        /// <summary>
        /// The Post hook runs after the base flush has returned.
        /// </summary>
        public override void Flush(DBSession s)
        {
            Observer?.PreFlush(s);
            base.Flush(s);
            Observer?.PostFlush(s);
        }

        /// <summary>
        /// Queries that only read state still raise both hooks, so an observer counting calls sees
        /// these too.
        /// </summary>
        public override bool IsDirty(DBSession s)
        {
            Observer?.PreIsDirty(s);
            bool result = base.IsDirty(s);
            Observer?.PostIsDirty(s);
            return result;
        }

        /// <summary>
        /// The boolean answer from the base is returned unchanged and not passed to the observer.
        /// </summary>
        public override bool DoesSessionContain(DBSession s, object o)
        {
            Observer?.PreDoesSessionContain(s, o);
            bool result = base.DoesSessionContain(s, o);
            Observer?.PostDoesSessionContain(s, o);
            return result;
        }

        /// <summary>
        /// As with the other queries, the observer receives the session but not the returned state.
        /// </summary>
        public override ObjectState GetSessionState(DBSession s)
        {
            Observer?.PreGetSessionState(s);
            ObjectState result = base.GetSessionState(s);
            Observer?.PostGetSessionState(s);
            return result;
        }

        /// <summary>
        /// The returned transaction is not given to the Post hook. The observer meets that
        /// transaction only later, through the commit, rollback or status hooks.
        /// </summary>
        public override DBTransaction BeginTransaction(DBSession s)
        {
            Observer?.PreBeginTransaction(s);
            DBTransaction result = base.BeginTransaction(s);
            Observer?.PostBeginTransaction(s);
            return result;
        }

        /// <summary>
        /// The isolation level reaches the hooks and the base as given.
        /// </summary>
        public override DBTransaction BeginTransaction(DBSession s , IsolationLevel isolationLevel)
        {
            Observer?.PreBeginTransaction(s, isolationLevel);
            DBTransaction result = base.BeginTransaction(s, isolationLevel);
            Observer?.PostBeginTransaction(s, isolationLevel);
            return result;
        }

        /// <summary>
        /// If the base commit throws, PostCommitTransaction is not raised for it.
        /// </summary>
        public override void CommitTransaction(DBTransaction t)
        {
            Observer?.PreCommitTransaction(t);
            base.CommitTransaction(t);
            Observer?.PostCommitTransaction(t);
        }

        /// <summary>
        /// Same sequence as commit: the Post hook fires only if the base rollback returns normally.
        /// </summary>
        public override void RollbackTransaction(DBTransaction t)
        {
            Observer?.PreRollbackTransaction(t);
            base.RollbackTransaction(t);
            Observer?.PostRollbackTransaction(t);
        }

        public override bool IsSessionOpen(DBSession s)
        {
            Observer?.PreIsSessionOpen(s);
            bool result = base.IsSessionOpen(s);
            Observer?.PostIsSessionOpen(s);
            return result;
        }

        /// <summary>
        /// Transaction status queries pass only the transaction to the hooks, not the boolean they
        /// return.
        /// </summary>
        public override bool IsValidTransaction(DBTransaction t)
        {
            Observer?.PreIsValidTransaction(t);
            bool result = base.IsValidTransaction(t);
            Observer?.PostIsValidTransaction(t);
            return result;
        }

        public override bool WasTransactionCommitted(DBTransaction t)
        {
            Observer?.PreWasTransactionCommitted(t);
            bool result = base.WasTransactionCommitted(t);
            Observer?.PostWasTransactionCommitted(t);
            return result;
        }

        public override bool WasTransactionRolledBack(DBTransaction t)
        {
            Observer?.PreWasTransactionRolledBack(t);
            bool result = base.WasTransactionRolledBack(t);
            Observer?.PostWasTransactionRolledBack(t);
            return result;
        }

        /// <summary>
        /// Takes no session, so the hooks receive only the object being tested.
        /// </summary>
        public override bool IsProxyInitialized(object o)
        {
            Observer?.PreIsProxyInitialized(o);
            bool result = base.IsProxyInitialized(o);
            Observer?.PostIsProxyInitialized(o);
            return result;
        }

        /// <summary>
        /// Evicting a whole type and evicting one id raise different hook overloads.
        /// </summary>
        public override void EvictFromProviderCache(Type type)
        {
            Observer?.PreEvictFromProviderCache(type);
            base.EvictFromProviderCache(type);
            Observer?.PostEvictFromProviderCache(type);
        }

        public override void EvictFromProviderCache(Type type, object id)
        {
            Observer?.PreEvictFromProviderCache(type, id);
            base.EvictFromProviderCache(type, id);
            Observer?.PostEvictFromProviderCache(type, id);
        }

        /// <summary>
        /// The assembly name is passed as given to both hooks and the base.
        /// </summary>
        public override void AddAssembly(string assemblyName)
        {
            Observer?.PreAddAssembly(assemblyName);
            base.AddAssembly(assemblyName);
            Observer?.PostAddAssembly(assemblyName);
        }

        /// <summary>
        /// Both the name and the value reach the Pre hook before the base applies them, so the
        /// observer can see the value that is about to be set.
        /// </summary>
        public override void SetConfigProperty(string propertyName, string propertyValue)
        {
            Observer?.PreSetConfigProperty(propertyName, propertyValue);
            base.SetConfigProperty(propertyName, propertyValue);
            Observer?.PostSetConfigProperty(propertyName, propertyValue);
        }

        /// <summary>
        /// The value read from the base is returned but not shown to the observer.
        /// </summary>
        public override string GetConfigProperty(string propertyName)
        {
            Observer?.PreGetConfigProperty(propertyName);
            string result = base.GetConfigProperty(propertyName);
            Observer?.PostGetConfigProperty(propertyName);
            return result;
        }

        /// <summary>
        /// The className goes to both hooks; the MappedClass from the base goes only to the caller.
        /// </summary>
        public override MappedClass GetMappedClass(string className)
        {
            Observer?.PreGetMappedClass(className);
            MappedClass result = base.GetMappedClass(className);
            Observer?.PostGetMappedClass(className);
            return result;
        }

        /// <summary>
        /// Takes no arguments, so each hook is called with none.
        /// </summary>
        public override IList GetDBSessionPoolStatuses()
        {
            Observer?.PreGetDBSessionPoolStatuses();
            IList result = base.GetDBSessionPoolStatuses();
            Observer?.PostGetDBSessionPoolStatuses();
            return result;
        }

        /// <summary>
        /// DateTime is a value type, so each hook gets its own copy of the input. The converted
        /// value is not passed to the Post hook.
        /// </summary>
        public override DateTime ToStoredDateTime(DateTime localDateTime)
        {
            Observer?.PreToStoredDateTime(localDateTime);
            DateTime result = base.ToStoredDateTime(localDateTime);
            Observer?.PostToStoredDateTime(localDateTime);
            return result;
        }

        /// <summary>
        /// The synchronizeWithServer flag is forwarded unchanged and selects a separate
        /// two-argument hook overload.
        /// </summary>
        public override DateTime ToStoredDateTime(DateTime localDateTime, bool synchronizeWithServer)
        {
            Observer?.PreToStoredDateTime(localDateTime, synchronizeWithServer);
            DateTime result = base.ToStoredDateTime(localDateTime, synchronizeWithServer);
            Observer?.PostToStoredDateTime(localDateTime, synchronizeWithServer);
            return result;
        }

        /// <summary>
        /// Mirrors ToStoredDateTime in the other direction, with the same hook pattern and the same
        /// hidden result.
        /// </summary>
        public override DateTime ToLocalDateTime(DateTime storedDateTime)
        {
            Observer?.PreToLocalDateTime(storedDateTime);
            DateTime result = base.ToLocalDateTime(storedDateTime);
            Observer?.PostToLocalDateTime(storedDateTime);
            return result;
        }

        public override DateTime ToLocalDateTime(DateTime storedDateTime, bool synchronizeWithServer)
        {
            Observer?.PreToLocalDateTime(storedDateTime, synchronizeWithServer);
            DateTime result = base.ToLocalDateTime(storedDateTime, synchronizeWithServer);
            Observer?.PostToLocalDateTime(storedDateTime, synchronizeWithServer);
            return result;
        }

        /// <summary>
        /// The localized flag reaches the hooks; the server time from the base is returned only to
        /// the caller.
        /// </summary>
        public override DateTime GetCurrentServerTime(bool localized)
        {
            Observer?.PreGetCurrentServerTime(localized);
            DateTime result = base.GetCurrentServerTime(localized);
            Observer?.PostGetCurrentServerTime(localized);
            return result;
        }

        /// <summary>
        /// Begin and End raise separate hook pairs. This class does not check that an End follows a
        /// Begin on the same session.
        /// </summary>
        public override void BeginAutoLogActivity(DBSession session)
        {
            Observer?.PreBeginAutoLogActivity(session);
            base.BeginAutoLogActivity(session);
            Observer?.PostBeginAutoLogActivity(session);
        }

        public override void EndAutoLogActivity(DBSession session)
        {
            Observer?.PreEndAutoLogActivity(session);
            base.EndAutoLogActivity(session);
            Observer?.PostEndAutoLogActivity(session);
        }

        /// <summary>
        /// The driver name, action and attributes reach both hooks and the base as given. The
        /// boolean from the base is returned unchanged.
        /// </summary>
        public override bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes)
        {
            Observer?.PreConfigureDSN(driverName, dsnAction, attributes);
            bool result = base.ConfigureDSN(driverName, dsnAction, attributes);
            Observer?.PostConfigureDSN(driverName, dsnAction, attributes);
            return result;
        }

        /// <summary>
        /// Takes no arguments; both hooks are called with none, and the base result goes only to
        /// the caller.
        /// </summary>
        public override bool CreateBrariVanDSN()
        {
            Observer?.PreCreateBrariVanDSN();
            bool result = base.CreateBrariVanDSN();
            Observer?.PostCreateBrariVanDSN();
            return result;
        }

        /// <summary>
        /// Like the other void overrides, the Post hook fires only after the base cleanup returns
        /// without throwing.
        /// </summary>
        public override void CleanupDatabaseConnections()
        {
            Observer?.PreCleanupDatabaseConnections();
            base.CleanupDatabaseConnections();
            Observer?.PostCleanupDatabaseConnections();
        }
    }
}
