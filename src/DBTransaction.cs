/*
 * Pairs an integer transaction handle with the DBSession it belongs to, both exposed as read-write
 * properties; the parameterless constructor lets XmlSerializer create it, leaving the handle 0 and
 * the session null until set.
 */
namespace BrariVan.Core.DataAccess
{
    using System;
    using System.Xml.Serialization;

    [Serializable(), XmlType(Namespace = "http://tempuri.org/")]
    public class DBTransaction
    {
        public DBTransaction()
        {
        }

        public DBTransaction(int i, DBSession dbSession)
        {
            this._transaction = i;
            this._dbSession = dbSession;
        }

        public int TransactionObject
        {
            get { return this._transaction; }
            set { this._transaction = value; }
        }

        public DBSession DBSession
        {
            get { return this._dbSession; }
            set { this._dbSession = value; }
        }

        private int _transaction;

        private DBSession _dbSession;
    }
}
