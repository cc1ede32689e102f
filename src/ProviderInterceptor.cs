using System;
using System.Reflection;

using NHibernate;
using NHibernate.Type;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// The NHibernate interceptor that the configuration's interceptorClass names: each NHibernate
    /// session gets one that carries its DBSession, which LazyLoaderHelper reads back. A loaded
    /// object with a DBSession field named DataAccessConstants.LazyPersistentObjectDBSessionField
    /// (the lazy persistent object bases) is handed that DBSession, so it can load later.
    /// </summary>
    [Serializable]
    public class ProviderInterceptor : EmptyInterceptor, IProviderInterceptor
    {
        private DBSession _dbSession;

        public DBSession DBSession
        {
            get { return _dbSession; }
            set { _dbSession = value; }
        }

        public override bool OnLoad(object entity, object id, object[] state, string[] propertyNames, IType[] types)
        {
            FieldInfo sessionField = entity.GetType().GetField(DataAccessConstants.LazyPersistentObjectDBSessionField,
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (sessionField != null && sessionField.FieldType == typeof(DBSession))
            {
                sessionField.SetValue(entity, _dbSession);
            }
            return false;
        }
    }
}
