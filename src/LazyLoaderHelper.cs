/*
 * Forces lazy NHibernate collections and proxies held in fields of a persistent object to load, at
 * most once per field name. LoadCollection and LoadObject read the field by reflection and inspect
 * the session behind it. Depending on that session, they either attach the containing object to a
 * freshly opened DBSession (the Attach methods) or reconnect the existing one (the Connect
 * methods), then touch the value. Both share one lock and a set of names already handled. A
 * failure is logged and leaves the name unrecorded, so a later call tries again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using BrariVan.Utility.Common.Logging;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Framework.Component;

namespace BrariVan.Core.DataAccess
{
	[Serializable()]
	public class LazyLoaderHelper : IDisposable
	{
		/// <summary>
		/// The persistent object whose DBSession field supplies credentials and which is attached
		/// to temporary sessions; null after Dispose.
		/// </summary>
		private object _containingObject = null;
		/// <summary>
		/// Used as a set: key and value are both the field name, added only after a load path
		/// finishes without throwing.
		/// </summary>
		private Hashtable _loadedObjects = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Public and non-public instance members, so private NHibernate and entity fields can be
		/// read.
		/// </summary>
		private BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
		private object _lockObject = new object();
		
		public LazyLoaderHelper(object o)
		{
			_containingObject = o;
		}

		// collections property name, current obj containing this property, 
		public void LoadCollection(string collectionName, object o)
		{
			// One lock guards both load methods, so a name is checked and recorded without another
			// thread slipping in between.
			lock (_lockObject)
			{
				// After Dispose the set is null, so this throws outside the try rather than being
				// logged.
				if (_loadedObjects.ContainsKey(collectionName))
					return;
				if (Log.IsDebugLoggingEnabled)
					Log.Debug("Initializing: " + collectionName);
				try
				{
					IEnumerable collection = (IEnumerable)GetFieldValue(o, collectionName);
					object session = GetPropertyValue(collection, DataAccessConstants.NHibernatePersistentCollectionSessionProperty);
					// Three cases: no session or a closed one opens a fresh session; an open but
					// disconnected one is reconnected; an open, connected session needs nothing,
					// yet the name is still recorded below.
					if (session == null)
						AttachAndInitialize(collection);
					else
					{
						bool open = (bool)GetPropertyValue(session, DataAccessConstants.NHibernateSessionIsOpenProperty);
						if (open == false) // parent bomobject is closed, must reopen
							AttachAndInitialize(collection);
						else
						{
							bool connected = (bool)GetPropertyValue(session, DataAccessConstants.NHibernateSessionIsConnectedProperty);
							if (!connected) // not connected, must reconnect and initialize
								ConnectAndInitialize(collection, session);
						}
					}
				}
				catch(Exception e)
				{
					// The error is logged and not rethrown; because the name is not added, the
					// next call retries the load.
					Log.Error(ErrorUtility.GetExceptionReport(e));
					return;
				}

				_loadedObjects.Add(collectionName, collectionName); // set, so only loaded once
			}
		}

		// proxyName is for lazy instancieated objects, 
		public void LoadObject(string proxyName, object o)
		{
			lock (_lockObject)
			{
				// have already loaded, just return and let call to non-lazyloaded property work
				if (_loadedObjects.ContainsKey(proxyName))
					return;
				if (Log.IsDebugLoggingEnabled)
					Log.Debug("Initializing: " + proxyName);
				try
				{
					// Only LazyPersistentObject or LockableLazyPersistentObject containers are
					// accepted; anything else throws NotImplementedException, which the catch
					// below logs.
					LazyPersistentObject bomobject = _containingObject as LazyPersistentObject;
					if (bomobject == null)
					{
						LockableLazyPersistentObject lockableLazyBomObject = _containingObject as LockableLazyPersistentObject;
						if (lockableLazyBomObject == null)
							throw new NotImplementedException("Object not LazyPersistentObject: " + _containingObject.GetType().FullName);
					}
					DBSession bomobjectSession = (DBSession)GetFieldValue(_containingObject, DataAccessConstants.LazyPersistentObjectDBSessionField);
					object proxy = GetFieldValue(o, proxyName);

					object proxySession = null;

					// The proxy's session is reached through its lazy initializer's private field. A
					// proxy without an initializer is treated as having no session.
					object proxyInterceptor = GetFieldValue(proxy, "__lazyInitializer");
					if (proxyInterceptor != null)
						proxySession = GetFieldValue(proxyInterceptor, "_session");

					// Same three cases as for collections, judged on the proxy's session instead
					// of the collection's.
					if (proxySession == null)
						AttachAndTouch(proxyName, o, bomobjectSession);
					else
					{
						bool open = (bool)GetPropertyValue(proxySession, DataAccessConstants.NHibernateSessionIsOpenProperty);
						if (open == false) // proxy obj is closed, must reopen
							AttachAndTouch(proxyName, o, bomobjectSession);

						else
						{
							bool connected = (bool)GetPropertyValue(proxySession, DataAccessConstants.NHibernateSessionIsConnectedProperty);
							if (!connected) // not connected, must reconnect and initialize
								ConnectAndTouch(proxyName, o, bomobjectSession, proxySession);
						}
					}
				}
				catch(Exception e)
				{
					Log.Error(ErrorUtility.GetExceptionReport(e));
					return;
				}

				_loadedObjects.Add(proxyName, proxyName); // set, so only loaded once
			}
		}

		private void AttachAndInitialize(IEnumerable collection)
		{
			if (Log.IsDebugLoggingEnabled)
				Log.Debug("AttachAndInitialize:");
			DBSession bomobjectSession = (DBSession)GetFieldValue(_containingObject, DataAccessConstants.LazyPersistentObjectDBSessionField);
			// Without a stored DBSession there are no credentials; the method logs and returns,
			// and LoadCollection still records the name.
			if (bomobjectSession == null)
			{
				if (Log.IsDebugLoggingEnabled)
					Log.Debug("DBSession was null on " + _containingObject);
				return;
			}
			// A new session is opened from the container's credentials, since the collection's own
			// session is missing or closed.
			DBSession dbSession = DBSession.OpenNew(bomobjectSession.Credentials);
			try
			{
				// The variable is reassigned to the connected session, so the finally block closes
				// that one.
				using(dbSession = dbSession.Connect())
				{
					dbSession.Attach(_containingObject);
					// Attaching first lets the collection load through this session when
					// enumeration starts; detaching afterwards leaves the container unbound once
					// the session closes.
					collection.GetEnumerator().MoveNext();
					dbSession.Detach(_containingObject);
				}
			}
			finally
			{
				dbSession.Close();
			}
		}

		private void ConnectAndInitialize(IEnumerable collection, object sessionObject)
		{
			if (Log.IsDebugLoggingEnabled)
				Log.Debug("ConnectAndInitialize:");
			// Reuses the DBSession reached through the collection's session interceptor and only
			// reconnects it around the enumeration.
			DBSession dbSession = GetDBSession(sessionObject);
			using(dbSession.Connect())
				collection.GetEnumerator().MoveNext();
		}

		private void AttachAndTouch(string fieldName, object o, DBSession dbSession)
		{
			if (Log.IsDebugLoggingEnabled)
				Log.Debug("AttachAndTouch:");
			DBSession session = DBSession.OpenNew(dbSession.Credentials);
			try
			{
				using(DBSession connectedSession = session.Connect())
				{
					session.Attach(_containingObject);
					object fieldValue = GetFieldValue(o, fieldName);
					// Calling ToString makes the proxy initialize; a null field value throws here
					// and is logged by LoadObject.
					fieldValue.ToString();
					session.Detach(_containingObject);
				}
			}
			finally
			{
				session.Close();
			}
		}

		private void ConnectAndTouch(string fieldName, object o, DBSession dbSession, object sessionObject)
		{
			if (Log.IsDebugLoggingEnabled)
				Log.Debug("ConnectAndInitialize:");
			DBSession session = GetDBSession(sessionObject);
			using(DBSession connectedSession = session.Connect())
			{
				object fieldValue = GetFieldValue(o, fieldName);
				fieldValue.ToString();
			}
		}

		/// <summary>
		/// Expects the session object to hold an IProviderInterceptor in its property named
		/// "Interceptor".
		/// </summary>
		private DBSession GetDBSession(object sessionObject)
		{
			// A session object without that property yields null, and the DBSession access below
			// then throws.
			IProviderInterceptor interceptor = (IProviderInterceptor)GetPropertyValue(sessionObject, "Interceptor");
			return interceptor.DBSession;
		}

		/// <summary>
		/// Looks on the runtime type, then on its direct base type only, because private base
		/// fields are not returned from the derived type; deeper ancestors are not searched.
		/// Returns null when missing, logging unless obj is an ArrayList; a null obj throws.
		/// </summary>
		private object GetFieldValue(object obj, string fieldName)
		{
			FieldInfo field = obj.GetType().GetField(fieldName, bindingFlags); // get regular field
			if (field == null)
			{
				field = obj.GetType().BaseType.GetField(fieldName, bindingFlags); // get protected field
				if (field == null)
				{
					if (!(obj is ArrayList))
						Log.Error("Field does not exist: " + obj.GetType().ToString() + ":" + fieldName);
					return null;
				}
			}

			return field.GetValue(obj);
		}

		/// <summary>
		/// Same two-level lookup as GetFieldValue, applied to properties.
		/// </summary>
		private object GetPropertyValue(object obj, string propertyName)
		{
			PropertyInfo property = obj.GetType().GetProperty(propertyName, bindingFlags); // get regular property
			if (property == null)
			{
				property = obj.GetType().BaseType.GetProperty(propertyName, bindingFlags); // get protected property
				if (property == null)
				{
					if (!(obj is ArrayList))
						Log.Error("Property does not exist: " + obj.GetType().ToString() + ":" + propertyName);
					return null;
				}
			}

			return property.GetValue(obj, null);
		}

		#region IDisposable Members

		/// <summary>
		/// Clears the loaded-name set and drops both references; the helper cannot be used for
		/// loading afterwards.
		/// </summary>
		public void Dispose()
		{
			_containingObject = null;
			if (_loadedObjects != null)
			{
				_loadedObjects.Clear();
				_loadedObjects = null;
			}
		}

		#endregion
	}
}
