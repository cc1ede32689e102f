/*
 * Carries out object persistence, lookup and pessimistic row locking over NHibernate. Many
 * operations come in pairs: the SecurityCredentials overload runs the DBSession overload through
 * RunInOneTimeSession, and the DBSession overload works on the NHibernate ISession through
 * RunInSession or, for queries and locks, GetConnectedSession. Queries build ICriteria, turning
 * FilterParameter conditions into SQL restrictions via FilterTranslator and the type's mapped
 * class, then add ordering and paging. Locks are a LockedBy value stored in the row itself, set or
 * cleared on an ILockableObject read with an upgrade lock and flushed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.Persister.Entity;

using BrariVan.Core.Credential;
using BrariVan.Utility.Filter;

using CriterionOrder = NHibernate.Criterion.Order;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        #region Objects

        public object CreateObject(SecurityCredentials credentials, object o)
        {
            // The lambda runs the DBSession overload through RunInOneTimeSession; the other
            // credentials overloads below follow the same shape.
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return CreateObject(s, o); });
        }

        /// <summary>
        /// Saves the object; an entity gets its generated id.
        /// </summary>
        public object CreateObject(DBSession s, object o)
        {
            return RunInSession(s, delegate(ISession session)
            {
                // Save's return value is discarded; the same instance o is returned.
                session.Save(o);
                return o;
            });
        }

        public object CreateAndLoadObject(SecurityCredentials credentials, object o)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return CreateAndLoadObject(s, o); });
        }

        /// <summary>
        /// Loads the object's row into it when it carries an id (not its mapping's unsaved
        /// value), and creates it otherwise.
        /// </summary>
        public object CreateAndLoadObject(DBSession s, object o)
        {
            return RunInSession(s, delegate(ISession session)
            {
                // Passing null as the entity name makes NHibernate find the persister from o's
                // runtime class.
                IEntityPersister persister = session.GetSessionImplementation().GetEntityPersister(null, o);
                object id = persister.GetIdentifier(o);
                // IsUnsaved returns a nullable bool, and != true sends both false and null
                // (undecidable) to Load; for an int id whose unsaved value is 0, an id of 0 is
                // saved as new while 42 is loaded.
                if (id != null && persister.EntityMetamodel.IdentifierProperty.UnsavedValue.IsUnsaved(id) != true)
                {
                    // This Load overload fills the given instance o instead of returning a new
                    // one.
                    session.Load(o, id);
                }
                else
                {
                    session.Save(o);
                }
                return o;
            });
        }

        public void PersistObject(SecurityCredentials credentials, object o)
        {
            RunInOneTimeSession(credentials, delegate(DBSession s) { PersistObject(s, o); });
        }

        public void PersistObject(DBSession s, object o)
        {
            // SaveOrUpdate chooses insert or update from the id's unsaved value, the same test
            // CreateAndLoadObject makes by hand.
            RunInSession(s, delegate(ISession session) { session.SaveOrUpdate(o); });
        }

        public void UpdateObject(SecurityCredentials credentials, object o)
        {
            RunInOneTimeSession(credentials, delegate(DBSession s) { UpdateObject(s, o); });
        }

        public void UpdateObject(DBSession s, object o)
        {
            // Update throws when the session already holds a different instance with this id;
            // Merge below copies state instead.
            RunInSession(s, delegate(ISession session) { session.Update(o); });
        }

        public void DeleteObject(SecurityCredentials credentials, object o)
        {
            RunInOneTimeSession(credentials, delegate(DBSession s) { DeleteObject(s, o); });
        }

        public void DeleteObject(DBSession s, object o)
        {
            RunInSession(s, delegate(ISession session) { session.Delete(o); });
        }

        /// <summary>
        /// Reads the object's row again; a row that is gone throws ObjectNotFoundException.
        /// </summary>
        public void RefreshObject(DBSession s, object o)
        {
            RunInSession(s, delegate(ISession session) { session.Refresh(o); });
        }

        public object Merge(DBSession s, object o)
        {
            // Merge copies o's state onto the session's persistent instance and returns that
            // instance, which may be a different object from o, so callers should keep the return
            // value.
            return RunInSession(s, delegate(ISession session) { return session.Merge(o); });
        }

        /// <summary>
        /// Re-associates a detached object with the session, without reading or locking its row.
        /// </summary>
        public void Attach(DBSession s, object o)
        {
            Attach(s, new object[] { o });
        }

        public void Attach(DBSession s, System.Collections.IEnumerable objects)
        {
            RunInSession(s, delegate(ISession session)
            {
                foreach (object o in objects)
                {
                    // Objects are locked one by one; if one throws, those before it stay attached
                    // and those after it are not reached.
                    session.Lock(o, LockMode.None);
                }
            });
        }

        public void Detach(DBSession s, object o)
        {
            Detach(s, new object[] { o });
        }

        /// <summary>
        /// Evicts the objects from the session; a disconnected session may detach too.
        /// </summary>
        public void Detach(DBSession s, System.Collections.IEnumerable objects)
        {
            // Reads the root session directly rather than through GetConnectedSession, so no
            // connection is needed; with no session there is nothing to evict and the call
            // returns.
            ISession session = GetEntry(s).Root.Session;
            if (session == null)
            {
                return;
            }
            try
            {
                foreach (object o in objects)
                {
                    session.Evict(o);
                }
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
        }

        /// <summary>
        /// Drops the cached child collections (the non-public fields of the type
        /// DataAccessConstants.BOMCollectionType names) of every object the session holds, as
        /// DBSession.Refresh does for one object; the objects stay in the session.
        /// </summary>
        public void Clear(DBSession s)
        {
            ISession session = GetEntry(s).Root.Session;
            if (session == null)
            {
                return;
            }
            // Iterates a copy of the persistence context's entities, so the loop does not
            // enumerate the live dictionary.
            foreach (object o in new List<object>(session.GetSessionImplementation().PersistenceContext.EntitiesByKey.Values))
            {
                // Walks up the base types because private fields declared on a base class are not
                // returned by GetFields on a derived type; DeclaredOnly keeps each field from
                // being seen twice.
                for (System.Type type = o.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // Matches a field whose declared type has exactly that full name, or whose
                        // type implements an interface of that name, as GetInterface(string) looks
                        // it up.
                        if (field.FieldType.FullName == DataAccessConstants.BOMCollectionType
                            || field.FieldType.GetInterface(DataAccessConstants.BOMCollectionType) != null)
                        {
                            field.SetValue(o, null);
                        }
                    }
                }
            }
        }

        #endregion Objects

        #region Retrieval

        public object RetrieveObject(SecurityCredentials credentials, System.Type type, object id)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObject(s, type, id); });
        }

        /// <summary>
        /// The object of the type with the id; none throws ObjectNotFoundException.
        /// </summary>
        public object RetrieveObject(DBSession s, System.Type type, object id)
        {
            // Get returns null for a missing row rather than a proxy, and that null becomes
            // ObjectNotFoundException below.
            object o = RunInSession(s, delegate(ISession session) { return session.Get(type, id); });
            if (o == null)
            {
                throw new ObjectNotFoundException(DataAccessErrorCode.NoObjectFoundError);
            }
            return o;
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObjects(s, type); });
        }

        public IList RetrieveObjects(DBSession s, System.Type type)
        {
            // maxResults 0 switches paging off, so every object of the type comes back.
            return ListObjects(s, type, null, null, 0, 0);
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObjects(s, type, parameters, orders); });
        }

        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders)
        {
            return ListObjects(s, type, parameters, orders, 0, 0);
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObjects(s, type, parameters, orders, pageSize); });
        }

        /// <summary>
        /// The first page.
        /// </summary>
        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize)
        {
            return RetrieveObjects(s, type, parameters, orders, pageSize, 1);
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObjects(s, type, parameters, orders, pageSize, pageNum); });
        }

        /// <summary>
        /// Page pageNum (counted from 1) of pageSize objects.
        /// </summary>
        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            // Example: pageNum 3 and pageSize 20 give firstResult 40, rows 41 to 60; pageNum 0 or
            // below counts as 1, and pageSize 0 makes maxResults 0, which returns every row.
            return ListObjects(s, type, parameters, orders, (Math.Max(pageNum, 1) - 1) * pageSize, pageSize);
        }

        public IList RetrieveObjects(DBSession s, System.Type type, List<int> ids)
        {
            return RetrieveObjects(s, type, ids, Provider.General.SQLInClauseBatchSize);
        }

        /// <summary>
        /// The objects with the ids, asked batchSize ids a query (the configured size when 0 or
        /// less, SQLInClauseBatchSizeMaximumValue at most).
        /// </summary>
        public IList RetrieveObjects(DBSession s, System.Type type, List<int> ids, int batchSize)
        {
            if (batchSize <= 0)
            {
                batchSize = Provider.General.SQLInClauseBatchSize;
            }
            // A requested or configured size above the maximum is cut down to it.
            batchSize = Math.Min(batchSize, DataAccessConstants.SQLInClauseBatchSizeMaximumValue);
            return RunInSession(s, delegate(ISession session)
            {
                ArrayList result = new ArrayList();
                // Example: 250 ids with batchSize 100 run three queries, on ids 0 to 99, 100 to
                // 199 and the 50 from 200 on; an empty list runs none and returns an empty list.
                for (int start = 0; start < ids.Count; start += batchSize)
                {
                    // Each batch restricts the identifier to an IN list and follows the session's
                    // query-caching setting.
                    ICriteria criteria = session.CreateCriteria(type)
                        .Add(Restrictions.In(Projections.Id(), ids.GetRange(start, Math.Min(batchSize, ids.Count - start))))
                        .SetCacheable(s.UseProviderCachingForQueries);
                    // Results are appended batch by batch, in the database's order within each
                    // batch, so they need not follow the order of ids; an id repeated in two
                    // batches comes back twice.
                    result.AddRange(criteria.List());
                }
                return result;
            });
        }

        /// <summary>
        /// The objects of the type that match every FilterParameter of parameters (SQL over the
        /// mapped columns), sorted by orders; maxResults 0 means all from firstResult.
        /// </summary>
        private IList ListObjects(DBSession s, System.Type type, IList parameters, IList orders, int firstResult, int maxResults)
        {
            // Unlike Detach and Clear, listing works on the connected session.
            ISession session = GetConnectedSession(s);
            ICriteria criteria = session.CreateCriteria(type).SetCacheable(s.UseProviderCachingForQueries);
            if (parameters != null && parameters.Count > 0)
            {
                // The mapped class is looked up only when there are filters, and then once for all
                // of them.
                MappedClass mappedClass = GetMappedClass(type.FullName);
                foreach (FilterParameter parameter in parameters)
                {
                    // Each filter becomes its own SQL restriction, and criteria restrictions are
                    // joined with AND, so a row must satisfy every one; alternatives need an Or or
                    // MultipleOr parameter.
                    criteria.Add(Expression.Sql(FilterTranslator.Instance.BuildSqlFilter(parameter, mappedClass)));
                }
            }
            if (orders != null)
            {
                // These are this project's Order objects, not NHibernate's (aliased
                // CriterionOrder); any direction other than Order.Descending, null included, sorts
                // ascending.
                foreach (Order order in orders)
                {
                    criteria.AddOrder(Order.Descending.Equals(order.Direction)
                        ? CriterionOrder.Desc(order.PropertyName) : CriterionOrder.Asc(order.PropertyName));
                }
            }
            // firstResult is applied only together with a positive maxResults, so ListObjects(...,
            // 40, 0) returns all rows from the first.
            if (maxResults > 0)
            {
                criteria.SetFirstResult(firstResult).SetMaxResults(maxResults);
            }
            try
            {
                // Only failures while running the query are converted here.
                return criteria.List();
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownProviderError);
            }
        }

        #endregion Retrieval

        #region Pessimistic Locks

        public object RetrieveObject(SecurityCredentials credentials, System.Type type, object id, string lockIdentifier)
        {
            return RunInOneTimeSession(credentials, delegate(DBSession s) { return RetrieveObject(s, type, id, lockIdentifier); });
        }

        /// <summary>
        /// Reads the row with an upgrade lock and records lockIdentifier in its LockedBy; a row
        /// held under another identifier throws PessimisticLockException.
        /// </summary>
        public object RetrieveObject(DBSession s, System.Type type, object id, string lockIdentifier)
        {
            ISession session = GetConnectedSession(s);
            // The upgrade-lock read holds the row for the rest of the transaction, so a second
            // caller's read of the same row waits instead of passing the holder check below at the
            // same time.
            ILockableObject lockable = GetForLock(session, type, id);
            string holder = lockable.LockedBy;
            // The same identifier may lock again: an empty holder or one equal to lockIdentifier
            // passes.
            if (!string.IsNullOrEmpty(holder) && holder != lockIdentifier)
            {
                throw new PessimisticLockException(DataAccessErrorCode.EntityLockError, type, id, holder);
            }
            // After the check above a non-empty holder can only equal lockIdentifier, so both
            // flags mean the caller already held this lock.
            lockable.WasLocked = !string.IsNullOrEmpty(holder);
            lockable.WasAlreadyLockedBySelf = lockable.WasLocked;
            lockable.LockedBy = lockIdentifier;
            lockable.IsCurrentlyLocked = true;
            // Flush writes LockedBy to the row at once, while the upgrade lock is still held.
            FlushLock(session);
            return lockable;
        }

        public void UnlockObject(SecurityCredentials credentials, System.Type type, object id)
        {
            RunInOneTimeSession(credentials, delegate(DBSession s) { UnlockObject(s, type, id); });
        }

        /// <summary>
        /// Clears the LockedBy of the row, whoever holds it.
        /// </summary>
        public void UnlockObject(DBSession s, System.Type type, object id)
        {
            // No identifier is compared, so any caller can release another holder's lock.
            ISession session = GetConnectedSession(s);
            ILockableObject lockable = GetForLock(session, type, id);
            lockable.LockedBy = null;
            lockable.IsCurrentlyLocked = false;
            FlushLock(session);
        }

        /// <summary>
        /// The lockable object of the type with the id, read with an upgrade lock.
        /// </summary>
        private static ILockableObject GetForLock(ISession session, System.Type type, object id)
        {
            object o;
            try
            {
                o = session.Get(type, id, LockMode.Upgrade);
            }
            catch (Exception e)
            {
                // Provider failures while reading are reported under the locking error code, not
                // the general provider one.
                throw ConvertException(e, DataAccessErrorCode.UnknownLockingError);
            }
            if (o == null)
            {
                throw new ObjectNotFoundException(DataAccessErrorCode.NoObjectFoundError);
            }
            ILockableObject lockable = o as ILockableObject;
            if (lockable == null)
            {
                // The row exists but its class does not implement ILockableObject:
                // PessimisticLockError, as opposed to EntityLockError for a row held under another
                // identifier.
                throw new PessimisticLockException(DataAccessErrorCode.PessimisticLockError, type, id);
            }
            return lockable;
        }

        private static void FlushLock(ISession session)
        {
            try
            {
                // Flush writes every pending change in the session, not only the lock fields.
                session.Flush();
            }
            catch (Exception e)
            {
                throw ConvertException(e, DataAccessErrorCode.UnknownLockingError);
            }
        }

        #endregion Pessimistic Locks
    }
}
