using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using BrariVan.Core.Credential;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        public object CreateObject(SecurityCredentials credentials, object o)
        {
            throw new NotImplementedException();
        }

        public object CreateObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public object CreateAndLoadObject(SecurityCredentials credentials, object o)
        {
            throw new NotImplementedException();
        }

        public object CreateAndLoadObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void PersistObject(SecurityCredentials credentials, object o)
        {
            throw new NotImplementedException();
        }

        public void PersistObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public object RetrieveObject(SecurityCredentials credentials, System.Type type, object id)
        {
            throw new NotImplementedException();
        }

        public object RetrieveObject(DBSession s, System.Type type, object id)
        {
            throw new NotImplementedException();
        }

        public object RetrieveObject(SecurityCredentials credentials, System.Type type, object id, string lockIdentifier)
        {
            throw new NotImplementedException();
        }

        public object RetrieveObject(DBSession s, System.Type type, object id, string lockIdentifier)
        {
            throw new NotImplementedException();
        }

        public void RefreshObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void UnlockObject(SecurityCredentials credentials, System.Type type, object id)
        {
            throw new NotImplementedException();
        }

        public void UnlockObject(DBSession s, System.Type type, object id)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(SecurityCredentials credentials, System.Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type, IList parameters, IList orders, int pageSize, int pageNum)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type, List<int> ids)
        {
            throw new NotImplementedException();
        }

        public IList RetrieveObjects(DBSession s, System.Type type, List<int> ids, int batchSize)
        {
            throw new NotImplementedException();
        }

        public void UpdateObject(SecurityCredentials credentials, object o)
        {
            throw new NotImplementedException();
        }

        public void UpdateObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void DeleteObject(SecurityCredentials credentials, object o)
        {
            throw new NotImplementedException();
        }

        public void DeleteObject(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public object Merge(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void Attach(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void Attach(DBSession s, System.Collections.IEnumerable objects)
        {
            throw new NotImplementedException();
        }

        public void Detach(DBSession s, object o)
        {
            throw new NotImplementedException();
        }

        public void Detach(DBSession s, System.Collections.IEnumerable objects)
        {
            throw new NotImplementedException();
        }

        public void Clear(DBSession s)
        {
            throw new NotImplementedException();
        }
    }
}
