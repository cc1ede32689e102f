namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;

    using BrariVan.Core.Credential;
    using BrariVan.Framework.Component;
    using BrariVan.Utility.Common;

    /// <summary>
    /// Delegator secure data access interface.
    /// </summary>
    public interface IDataAccessSecureDelegator : IDisposable
    {
        /// <summary>
        /// Gets the instance information.
        /// </summary>
        /// <returns></returns>
        InstanceInformation GetInstanceInformation();

        /// <summary>
        /// Creates an object based on its ValueType.
        /// An object is created with no Id if Entity, otherwise new object is generated.
        /// SecurityCheckUpdate is performed at the database.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>An the created object.  For entities, the Id of the object may have been set.</returns>
        object CreateObject(SecurityCredentials credentials, object o);

        /// <summary>
        /// Creates an object based on its ValueType.
        /// An object is created with no Id if Entity, otherwise new object is generated.
        /// SecurityCheckUpdate is performed at the database.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="s">The DBSession  to use.</param>
        /// <returns>An the created object.  For entities, the Id of the object may have been set.</returns>
        object CreateObject(DBSession s, object o);

        /// <summary>
        /// Creates an object based on its ValueType and attempts to load it by its ID, if the id is present.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>An the created object (may contain information picked up from the database).  For entities, the Id of the object may have been set.</returns>
        object CreateAndLoadObject(SecurityCredentials credentials, object o);

        /// <summary>
        /// Creates an object based on its ValueType and attempts to load it by its ID, if the id is present.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="s">The DBSession  to use.</param>
        /// <returns>An the created object (may contain information picked up from the database).  For entities, the Id of the object may have been set.</returns>
        object CreateAndLoadObject(DBSession s, object o);

        /// <summary>
        /// Creates or update object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed at the database.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        void PersistObject(SecurityCredentials credentials, object o);

        /// <summary>
        /// Creates or update object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed at the database.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="s">The DBSession to use.</param>
        void PersistObject(DBSession s, object o);

        /// <summary>
        /// Retrieve a single object based on its ValueType and ID.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="id">The object's ID.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>A single object with the target's ValueType and ID.</returns>
        object RetrieveObject(SecurityCredentials credentials, System.Type type, object id);

        /// <summary>
        /// Retrieve a single object based on its ValueType and ID.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="id">The target's ID.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A single target with the target's ValueType and ID.</returns>
        object RetrieveObject(DBSession s, System.Type type, object id);

        /// <summary>
        /// Retrieve a single object based on its ValueType and ID and lock it with a string token.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="id">The object's ID.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <param name="lockIdentifier">The object identifier, this is a string that can be used to signify
        /// who requested the object, e.g. if called by the Web GUI this could be a concatenation of the user
        /// id and the session id.</param>
        /// <returns>A single object with the target's ValueType and ID.</returns>
        object RetrieveObject(SecurityCredentials credentials, System.Type type, object id, string lockIdentifier);

        /// <summary>
        /// Retrieve a single object based on its ValueType and ID and lock it with a string token.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="id">The object's ID.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <param name="lockIdentifier">The object identifier, this is a string that can be used to signify
        /// who requested the object, e.g. if called by the Web GUI this could be a concatenation of the user
        /// id and the session id.</param>
        /// <returns>A single target with the target's ValueType and ID.</returns>
        object RetrieveObject(DBSession s, System.Type type, object id, string lockIdentifier);

        /// <summary>
        /// Refresh an already-loaded object based on its ValueType and ID.
        /// This provides a means of updating an object that is stale.
        /// If not matching row exists, this method throws an exception.
        /// </summary>
        /// <param name="o">An object with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        void RefreshObject(DBSession s, object o);

        /// <summary>
        /// Unlock an object based on its ValueType and ID.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to unlock</param>
        /// <param name="id">The object id to unlock.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        void UnlockObject(SecurityCredentials credentials, System.Type type, object id);

        /// <summary>
        /// Unlock an object based on its ValueType and ID.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to unlock</param>
        /// <param name="id">The object id to unlock.</param>
        /// <param name="s">The DBSession to use.</param>
        void UnlockObject(DBSession s, System.Type type, object id);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType. No filtering is applied. 
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>A list of items all of the same ValueType.</returns>
        IList RetrieveObjects(SecurityCredentials credentials, System.Type type);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType. No filtering is applied. 
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list of items all of the same ValueType.</returns>
        IList RetrieveObjects(DBSession s, System.Type type);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="pageSize">The number of records to grab per a page. If 0 or -1 is specified then a default value is set.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="pageSize">The number of records to grab per a page. If 0 or -1 is specified then a default value is set.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="pageSize">The number of records to grab per a page. If 0 or -1 is specified then a default value is set.</param>
        /// <param name="pageNum">The page to grab.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize, int pageNum);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and the specified parameters and orders.
        /// SecurityCheckSelect is performed.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="parameters">Filter criteria.</param>
        /// <param name="orders">Sort criteria.</param>
        /// <param name="pageSize">The number of records to grab per a page. If 0 or -1 is specified then a default value is set.</param>
        /// <param name="pageNum">The page to grab.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize, int pageNum);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and IDs.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="ids">The target's ID.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(DBSession s, System.Type type, List<int> ids);

        /// <summary>
        /// Retrieve a list of item(s) based on their ValueType and IDs.
        /// </summary>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="ids">The target's ID.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <param name="batchSize">Max number to retrieve in one call to the data store.</param>
        /// <returns>A list of items all of the same ValueType based on the filter parameters.</returns>
        IList RetrieveObjects(DBSession s, System.Type type, List<int> ids, int batchSize);

        /// <summary>
        /// Update object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        void UpdateObject(SecurityCredentials credentials, object o);

        /// <summary>
        /// Update object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="s">The DBSession  to use.</param>
        void UpdateObject(DBSession s, object o);

        /// <summary>
        /// Deletes an object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        void DeleteObject(SecurityCredentials credentials, object o);

        /// <summary>
        /// Deletes an object based on its ValueType and ID.
        /// SecurityCheckUpdate is performed.
        /// </summary>
        /// <param name="o">An object with a ValueType (which must be a member of an Assembly this DataAccess was Initialized with).</param>
        /// <param name="s">The DBSession  to use.</param>
        void DeleteObject(DBSession s, object o);

        /// <summary>
        /// Delete objects based on a HQL statement.
        /// 
        /// The where clause used will create the correct SQL statement, along with all the other seed properties set in the properties file.
        /// </summary>
        /// <param name="hql">A HQL statement to be used for filtering.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        void DeleteObjects(SecurityCredentials credentials, string hql);

        /// <summary>
        /// Delete objects based on a HQL statement.
        /// 
        /// The where clause used will create the correct SQL statement, along with all the other seed properties set in the properties file.
        /// </summary>
        /// <param name="hql">A HQL statement to be used for filtering.</param>
        /// <param name="s">The DBSession to use.</param>
        void DeleteObjects(DBSession s, string hql);

        /// <summary>
        /// Merge an object with the underlying persistance store.
        /// This overrides what is in the local memory.
        /// </summary>
        /// <param name="o">An object with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A merged object.</returns>
        object Merge(DBSession s, object o);

        /// <summary>
        /// Attach an object to the underlying session managment.
        /// This overrides what is in the local memory.
        /// </summary>
        /// <param name="o">An object with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        void Attach(DBSession s, object o);

        /// <summary>
        /// Attach an enumerable collection of objects to the underlying session managment.
        /// This overrides what is in the local memory.
        /// </summary>
        /// <param name="objects">An enumerable collection of objects with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        void Attach(DBSession s, System.Collections.IEnumerable objects);

        /// <summary>
        /// Detach an object from the underlying session managment.
        /// This takes an object out of memory.
        /// </summary>
        /// <param name="o">An object with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        void Detach(DBSession s, object o);

        /// <summary>
        /// Detach an enumerable collection of objects from the underlying session managment.
        /// This takes an object out of memory.
        /// </summary>
        /// <param name="objects">An enumerable collection of objects with a valid ValueType and ID specifying the object to get.</param>
        /// <param name="s">The DBSession to use.</param>
        void Detach(DBSession s, System.Collections.IEnumerable objects);

        /// <summary>
        /// This clears out all memory in the current session managment.
        /// This takes an object out of memory.
        /// </summary>
        /// <param name="s">The DBSession to use.</param>
        void Clear(DBSession s);

        /// <summary>
        /// Updates (or Deletes) objects based on their ValueType and where clause. Must be NHibernateConfiguration.DBMSAccount = Privileged (12) or higher.
        /// Deletions should go through DeleteObject or DeleteObjects.
        /// 
        /// The where clause used will create the correct SQL statement, along with all the other seed properties set in the properties file.
        /// </summary>
        /// <param name="sql">A HQL statement to be used for filtering.</param>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        int BatchUpdate(SecurityCredentials credentials, string sql, Type type);

        /// <summary>
        /// Updates (or Deletes) objects based on their ValueType and where clause. Must be NHibernateConfiguration.DBMSAccount = Privileged (12) or higher.
        /// Deletions should go through DeleteObject or DeleteObjects.
        /// 
        /// The where clause used will create the correct SQL statement, along with all the other seed properties set in the properties file.
        /// </summary>
        /// <param name="sql">A HQL statement to be used for filtering.</param>
        /// <param name="type">The type of object to retrieve.</param>
        /// <param name="s">The DBSession to use.</param>
        int BatchUpdate(DBSession s, string sql, Type type);
        
        /// <summary>
        /// Executes a stored procedure by name and parameters given in a list of FilterParameters
        /// </summary>
        /// <param name="name">The name of the procedure to execute</param>
        /// <param name="returnParameterName">The return parameter name</param>
        /// <param name="parameters">The parameters of the procedure</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>The return value of the procedure (parameter value with name == returnValueName) if not-null, null otherwise</returns>
        object ExecuteProcedure(SecurityCredentials credentials, string name, string returnParameterName, IList parameters);

        /// <summary>
        /// Executes a stored procedure by name and parameters given in a list of FilterParameters
        /// </summary>
        /// <param name="name">The name of the procedure to execute</param>
        /// <param name="returnParameterName">The return parameter name</param>
        /// <param name="parameters">The parameters of the procedure</param>
        /// <param name="s">The DBSession to use.</param>
        /// <param name="setSecurityContext">Boolean flag to set or unset security context. Must be false when running procedures that create a new session</param>
        /// <returns>The return value of the procedure (parameter value with name == returnValueName) if not-null, null otherwise</returns> 
        object ExecuteProcedure(DBSession s, string name, string returnParameterName, IList parameters, bool setSecurityContext = true);

        /// <summary>
        /// Executes a hql/sql query statement based on the provided query and parameters.
        /// </summary>
        /// <param name="queryString">The query statement (hql/sql).</param>
        /// <param name="parms">Parameters for the query string.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>Result of query execution.</returns>
        IList ExecuteQuery(SecurityCredentials credentials, string queryString, IList parms);

        /// <summary>
        /// Executes a hql/sql query statement based on the provided query and parameters.
        /// </summary>
        /// <param name="queryString">The query statement (hql/sql).</param>
        /// <param name="parms">Parameters for the query string.</param>
        /// <param name="s">The DBSession  to use.</param>
        /// <returns>Result of query execution.</returns>
        IList ExecuteQuery(DBSession s, string queryString, IList parms);

        /// <summary>
        /// Executes a hql/sql query statement and returns the row count.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>The row count.</returns>
        int ExecuteSQLQuery(DBSession s, string sql);

        /// <summary>
        /// Executes a native SQL query statement and returns the first result as the specified Type
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>The first row of the query</returns>
        TResult ExecuteSQLQueryAsUniqueResult<TResult>(DBSession s, string sql);

        /// <summary>
        /// Executes a native SQL query statement and returns the first result as the specified Type
        /// </summary>
        /// <param name="credentials">The SecurityCredentials containing the current security state.</param>
        /// <param name="sql">The SQL query to run</param>
        /// <returns>The first row of the query</returns>
        TResult ExecuteSQLQueryAsUniqueResult<TResult>(SecurityCredentials credentials, string sql);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting IList.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list object containing the result of the query.</returns>
        IList ExecuteSQLQueryAsCollectionWithAliases(DBSession s, string sql);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting IList.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list object containing the result of the query.</returns>
        IList<T> ExecuteSQLQueryAsEntityCollection<T>(DBSession s, string sql);

        /// <summary>
        /// Executes a native SQL query statement and returns the resulting IList.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list object containing the result of the query.</returns>
        IList ExecuteSQLQueryAsCollection(DBSession s, string sql);
        
        /// <summary>
        /// Executes a native SQL query statement and returns the resulting IList.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="credentials">The credentials to use.</param>
        /// <returns>A list object containing the result of the query.</returns>
        IList ExecuteSQLQueryAsCollection(SecurityCredentials credentials, string sql);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting IList.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <returns>A list object containing the result of the query.</returns>
        IList<TResult> ExecuteSQLQueryAsCollection<TResult>(DBSession s, string sql);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting DataSet.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="tableName">The name of the resulting table in the DataSet.</param>
        /// <param name="s">The DBSession to use.</param>
        ///   <param name="convertUtcToLocal">boolean flag indicating whether or not to convert dates from UTC to local time.</param>
        /// <returns>A dataset object containing the result of the query.</returns>
        DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string tableName, bool convertUtcToLocal = false);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting DataSet.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="tableName">The name of the resulting table in the DataSet.</param>
        /// <param name="credentials">The user credentials to use.</param>
        /// <param name="convertUtcToLocal">boolean flag indicating whether or not to convert dates from UTC to local time.</param>
        /// <returns>A dataset object containing the result of the query.</returns>
        DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string tableName, bool convertUtcToLocal = false);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting DataSet.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="tables">An array of names to give to tables.</param>
        /// <param name="s">The DBSession to use.</param>
        /// <param name="convertUtcToLocal">boolean flag indicating whether or not to convert dates from UTC to local time.</param>
        /// <returns>A dataset object containing the result of the query.</returns>
        DataSet ExecuteSQLQueryAsDataSet(DBSession s, string sql, string[] tables, bool convertUtcToLocal = false);

        /// <summary>
        /// Executes a hql/sql query statement and returns the resulting DataSet.
        /// </summary>
        /// <param name="sql">The sql string.</param>
        /// <param name="credentials">The user credentials to use.</param>
        ///  <param name="tables">An array of names to give to tables.</param>
        ///   <param name="convertUtcToLocal">boolean flag indicating whether or not to convert dates from UTC to local time.</param>
        /// <returns>A dataset object containing the result of the query.</returns>
        DataSet ExecuteSQLQueryAsDataSet(SecurityCredentials credentials, string sql, string[] tables, bool convertUtcToLocal = false);

        /// <summary>
        /// Executes a named query statement based on the provided named query and parameters.
        /// </summary>
        /// <param name="queryName">The name of the query.</param>
        /// <param name="parms">Parameters for the query string.</param>
        /// <param name="credentials">The InstanceCredentials containing the current security state.</param>
        /// <returns>Result of query execution.</returns>
        IList ExecuteNamedQuery(SecurityCredentials credentials, string queryName, IList parms);

        /// <summary>
        /// Executes a named query statement based on the provided named query and parameters.
        /// </summary>
        /// <param name="queryName">The name of the query.</param>
        /// <param name="parms">Parameters for the query string.</param>
        /// <param name="s">The DBSession  to use.</param>
        /// <returns>Result of query execution.</returns>
        IList ExecuteNamedQuery(DBSession s, string queryName, IList parms);

        /// <summary>
        /// Gets next available generated ID for a specified type
        /// This is a server side increment / pessimistically locked hop to ensure we never repeat a generated ID even in cases that the first .Net instance is hosed
        /// </summary>
        /// <param name="session">Current user session</param>
        /// <param name="tableIdentifier">TableNameIdentification enum</param>
        /// <returns>next available int</returns>
        int GetNextGeneratedId(DBSession session, string tableIdentifier);

        /// <summary>
        /// Open a new session.
        /// </summary>
        /// <returns>The new session.</returns>
        DBSession OpenSession(SecurityCredentials credentials);

        /// <summary>
        /// Gets a system session from the provider's pool. If a system session in the pool is not available, a clone of the provider's self session is opened.
        /// </summary>
        /// <param name="credentials">Credentials</param>
        /// <returns></returns>
        DBSession OpenSystemSession(SecurityCredentials credentials);

        /// <summary>
        /// Gets a system session from the provider's pool. If a system session in the pool is not available, a clone of the provider's self session is opened.
        /// </summary>
        /// <param name="credentials"></param>
        /// <param name="connectionType"></param>
        /// <returns></returns>
        DBSession OpenSystemSession(SecurityCredentials credentials, ConnectionType connectionType);

        /// <summary>
        /// Open a new session.
        /// </summary>
        /// <param name="credentials">The credentials to be used in this session.</param>
        /// <param name="oneTimeUse">
        /// True indicates that the VOM framework should destroy this session
        /// when it is finished with it.</param>
        /// <returns>The new session.</returns>
        DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse);

        /// <summary>
        /// Open a new session.
        /// </summary>
        /// <param name="credentials">The credentials to be used in this session.</param>
        /// <param name="oneTimeUse">
        /// True indicates that the VOM framework should destroy this session
        /// when it is finished with it.</param>
        /// <param name="connectionString">Connection string to be used in this session. If passed onTimeUse will be forced to be set to ture.  This can only be used for one time use sessions and used for testing connectivity only.</param>
        /// <returns>The new session.</returns>
        DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, string connectionString);       

        /// <summary>
        /// Open a new session.
        /// </summary>
        /// <param name="credentials">The credentials to be used in this session.</param>
        /// <param name="oneTimeUse">True indicates that the VOM framework should destroy this session when it is finished with it.</param>
        /// <returns>The new session.</returns>
        DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType);

        /// <summary>
        /// Open a new session.
        /// </summary>
        /// <param name="credentials">The credentials to be used in this session.</param>
        /// <param name="oneTimeUse">/// True indicates that the VOM framework should destroy this session when it is finished with it.</param>
        /// <param name="connectionType">The type of connection to open.</param>
        /// <param name="parent">The session's parent session.  This is used to get around issues with one time use sessions calling the one time use process to create more sessions.  Parent should be passed as an ancestor session.</param>
        /// <returns>The new session.</returns>
        DBSession OpenSession(SecurityCredentials credentials, bool oneTimeUse, ConnectionType connectionType, DBSession parent);

        /// <summary>
        /// Close the session.
        /// </summary>
        void CloseSession(DBSession s);

        /// <summary>
        /// Close the session.
        /// </summary>
        /// <param name="performFlush">Boolean indicator whether or not a flush should be performed.</param>
        void CloseSession(DBSession s, bool performFlush);

        /// <summary>
        /// Connect the session to the database.
        /// </summary>
        void Connect(DBSession s);

        /// <summary>
        /// Disconnect the session from the database.
        /// </summary>
        void Disconnect(DBSession s);

        /// <summary>
        /// Get the connection from the provider.
        /// </summary>
        /// <param name="connectionString">The Server connection string</param>
        /// <returns>The connection from the datasource.</returns>
        IDbConnection GetConnection(string connectionString);

        /// <summary>
        /// Get the connection from the session.
        /// </summary>
        /// <param name="s">The session to use.</param>
        /// <returns>The connection from the datasource.</returns>
        IDbConnection GetConnection(DBSession s);

        /// <summary>
        /// Get a new dataadapter from the provider.
        /// </summary>
        /// <returns>The dataadapter from the datasource.</returns>
        IDataAdapter GetDataAdapter(IDbConnection connection, string sql);

        /// <summary>
        /// Get a DBSession that has a registered key.
        /// </summary>
        /// <param name="key">The identifying registered key.</param>
        /// <returns>The DBSession object (or null if no DBSession).</returns>
        DBSession GetSession(string key);

        /// <summary>
        /// Perform a flush on the session.
        /// </summary>
        /// <param name="s">DBSession to flush.</param>
        void Flush(DBSession s);

        /// <summary>
        /// Check to see if the session state is dirty.
        /// </summary>
        /// <param name="s">DBSession to check the state.</param>
        /// <returns>True if dirty, otherwise false.</returns>
        bool IsDirty(DBSession s);

        /// <summary>
        /// Check to see if the session contains the object.
        /// </summary>
        /// <param name="s">DBSession to check the state.</param>
        /// <param name="o">The object to check.</param>
        /// <returns>True if contains, otherwise false.</returns>
        bool DoesSessionContain(DBSession s, object o);

        /// <summary>
        /// Get information on a session's state.
        /// </summary>
        /// <param name="s">The session to query with.</param>
        /// <returns>The state of the session.</returns>
        ObjectState GetSessionState(DBSession s);

        /// <summary>
        /// Start a transaction.
        /// </summary>
        /// <param name="s">The session to use.</param>
        /// <returns>The transaction id.</returns>
        DBTransaction BeginTransaction(DBSession s);

        /// <summary>
        /// Start a transaction.
        /// </summary>
        /// <param name="isolationLevel">IsolationLevel</param>
        /// <param name="s">The session to use.</param>
        /// <returns>The transaction id.</returns>
        DBTransaction BeginTransaction(DBSession s, IsolationLevel isolationLevel);

        /// <summary>
        /// Commit an open transaction.
        /// </summary>
        /// <param name="t">Transaction to commit.</param>
        void CommitTransaction(DBTransaction t);

        /// <summary>
        /// Rollback an open transaction.
        /// </summary>
        /// <param name="t">Transaction to rollback.</param>
        void RollbackTransaction(DBTransaction t);

        /// <summary>
        /// Determine if a session is currently valid and can be used.
        /// </summary>
        /// <param name="s">DBSession to check.</param>
        /// <returns>Boolean indicating whether the session is open</returns>
        bool IsSessionOpen(DBSession s);

        /// <summary>
        /// Determine if a transaction is currently valid and can be used.
        /// </summary>
        /// <param name="t">DBTransactions to check.</param>
        /// <returns>Boolean indicating whether the session is open</returns>
        bool IsValidTransaction(DBTransaction t);

        /// <summary>
        /// Query the provider to see if the transaction was committed or not.
        /// </summary>
        /// <param name="t">Transaction to query.</param>
        /// <returns>Boolean indicating whether the session was committed or not.</returns>
        bool WasTransactionCommitted(DBTransaction t);

        /// <summary>
        /// Query the provider to see if the transaction was rolled back or not.
        /// </summary>
        /// <param name="t">Transaction to query.</param>
        /// <returns>Boolean indicating whether the session was rolled back or not.</returns>
        bool WasTransactionRolledBack(DBTransaction t);

        /// <summary>
        /// Query the status of a proxy linked to an object.  This is a NHibernateProvider specific entity.
        /// </summary>
        /// <param name="o">The object to query.</param>
        /// <returns>True if this object isn't a proxy, or the proxy is initialized. Falseotherwise.</returns>
        bool IsProxyInitialized(object o);

        /// <summary>
        /// Ask the provider to empty a specific rows out of its internal cache.
        /// </summary>
        /// <param name="type">The ValueType of the object/objects to remove form the internal cache.</param>
        void EvictFromProviderCache(Type type);

        /// <summary>
        /// Ask the provider to empty a specific row out of its internal cache.
        /// </summary>
        /// <param name="type">The ValueType of the object to remove from the internal cache.</param>
        /// <param name="id">The ID of the object to remove from the internal cache.</param>
        void EvictFromProviderCache(Type type, object id);

        /// <summary>
        /// Allow the users of DataAccess/NHibernateProvider to specify that certain assemblies must be included in the mapping.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly to include.</param>
        void AddAssembly(string assemblyName);

        /// <summary>
        /// Set a config value on the provider.
        /// </summary>
        /// <param name="propertyName">The property to address.</param>
        /// <param name="propertyValue">The new value for the property.</param>
        void SetConfigProperty(string propertyName, string propertyValue);

        /// <summary>
        /// Get a config value on the provider.
        /// </summary>
        /// <param name="propertyName">The property to retrieve.</param>
        /// <returns></returns>
        string GetConfigProperty(string propertyName);

        /// <summary>
        /// Get datbase mapped stucture for the specified class name.
        /// </summary>
        /// <param name="className">The class name to get attribute mapping.</param>
        MappedClass GetMappedClass(string className);

        /// <summary>
        /// Get a list of the down, up and released sessions within the provider's pool.
        /// </summary>
        /// <returns>
        /// The returned array holds three lists.  The first [0] is the list of down statuses.
        /// The second [1] is the list of up statuses.  The third [2] is the list of released
        /// statuses.
        /// </returns>
        IList GetDBSessionPoolStatuses();

        /// <summary>
        /// Converts local time to stored datetime
        /// </summary>
        /// <param name="localDateTime">The local time that is to be converted to UTC time.</param>
        /// <returns>The stored date time value.</returns>
        DateTime ToStoredDateTime(DateTime localDateTime);

        /// <summary>
        /// Converts local time to stored datetime
        /// </summary>
        /// <param name="localDateTime">The local time that is to be converted to UTC time.</param>
        /// <param name="synchronizeWithServer">If true, this method will attempt to retrieve time</param>
        /// <returns>The stored date time value.</returns>
        DateTime ToStoredDateTime(DateTime localDateTime, Boolean synchronizeWithServer);

        /// <summary>
        /// Converts a stored date time value into a local date time value.
        /// </summary>
        /// <param name="storedDateTime">Time to be converted from UTC.</param>
        /// <returns>The converted local datetime value.</returns>
        DateTime ToLocalDateTime(DateTime storedDateTime);

        /// <summary>
        /// Converts a stored date time value into a local date time value.
        /// </summary>
        /// <param name="storedDateTime">Time to be converted from UTC.</param>
        /// <param name="synchronizeWithServer">If true, this method will attempt to retrieve time</param>
        /// <returns>The converted local datetime value.</returns>
        DateTime ToLocalDateTime(DateTime storedDateTime, Boolean synchronizeWithServer);

        /// <summary>
        /// Get's the current time on the database server
        /// </summary>
        /// <param name="localized">boolean indicating if the time should be converted to local time, {@link TypeHelper#ToLocalDateTime} </param>
        /// <returns></returns>
        DateTime GetCurrentServerTime(bool localized);

        /// <summary>
        /// Indicate to the session that an object that logs activity is about to get persisted. This will enable creation of a LogActivity record for each object that needs to have one created.
        /// </summary>
        /// <param name="session">The session to start the autoactivity on.</param>
        void BeginAutoLogActivity(DBSession session);

        /// <summary>
        /// Indicate to the session that the persistence of the object that logs activity ended. This is required to flush any LogActivity objects that may have been created by intercepting database modification
        /// on objects of type extending ActivityLoggable.
        /// </summary>
        /// <param name="session">The session to stop the autoactivity for.</param>
        void EndAutoLogActivity(DBSession session);

        /// <summary>
        /// Configures an ODBC dsn based on the given driver type, action type and attributes.
        /// </summary>
        /// <param name="driverName">The driver name to use to accomplish the action for configurations etc..</param>
        /// <param name="dsnAction">The type of dsn action to do.</param>
        /// <param name="attributes">The attributes to use for the dsn creation.</param>
        /// <returns>True if successful, otherwise false.</returns>
        bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes);

        /// <summary>
        /// Run an action on the database to create the BRARIVAN ODBC dsn with the correct parameters set depending on the dsn created.
        /// </summary>
        bool CreateBrariVanDSN();

        /// <summary>
        /// Close and release all connections held in the pool.
        /// </summary>
        void CleanupDatabaseConnections();

        /// <summary>
        /// Called when the delegator is initialized.
        /// </summary>
        /// <param name="initData">The initialization data.</param>
        void OnInit(object initData);

        /// <summary>
        /// Called when the delegator is reinitialized.
        /// </summary>
        /// <param name="initData">The initialization data.</param>
        void OnReinit(object initData);

        /// <summary>
        /// Called when the delegator is registered.
        /// </summary>
        void OnRegister();

        /// <summary>
        /// Called when the delegator is disposed.
        /// </summary>
        void OnDispose();

        /// <summary>
        /// Called when the delegator is released.
        /// </summary>
        void OnRelease();
    }
}
