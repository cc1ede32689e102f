/*
 * Base object that holds a DBSession reference. The reference is left out of serialization and
 * cleared by Dispose, so after either one it is null.
 */
using System;
using System.Xml.Serialization;

namespace BrariVan.Core.DataAccess
{
    [XmlType(Namespace = "http://tempuri.org/"), Serializable]
    public class LazyPersistentObject : IDisposable
    {
        [NonSerialized]
        protected DBSession _session;
        
        public LazyPersistentObject()
        {
        }

        public override string ToString()
        {
            return "LazyPersistentObject:";
        }

        public void Dispose()
        {
            this._session = null;
        }
    }
}
