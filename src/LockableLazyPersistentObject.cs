/*
 * Base object that holds a DBSession reference and lock-state flags that other code sets through
 * the properties. Nothing in this class acquires or releases a lock. Dispose only logs an error
 * when the object is still marked locked, then drops the session reference.
 */
using System;
using System.Xml.Serialization;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    [XmlType(Namespace="http://tempuri.org/"), Serializable]
    public class LockableLazyPersistentObject : ILockableObject, IDisposable
    {
        private bool _isCurrentlyLocked;
        /// <summary>
        /// Not serialized, so a deserialized instance has a null session until one is assigned.
        /// </summary>
        [NonSerialized]
        protected DBSession _session;
        private string _lockedBy;
        /// <summary>
        /// This and the next flag are only stored and returned here; no logic in this class reads
        /// them.
        /// </summary>
        private bool _wasLocked;
        private bool _wasAlreadyLockedBySelf;
        
        public DBSession DBSession
        {
            get { return _session; }
        }

        public LockableLazyPersistentObject()
        {
        }

        public string LockedBy
        {
            get
            {
                return _lockedBy;
            }
            set
            {
                _lockedBy = value;
            }
        }

        public bool WasAlreadyLockedBySelf
        {
            get
            {
                return _wasAlreadyLockedBySelf;
            }
            set
            {
                _wasAlreadyLockedBySelf = value;
            }
        }

        public bool WasLocked
        {
            get
            {
                return _wasLocked;
            }
            set
            {
                _wasLocked = value;
            }
        }

        public bool IsCurrentlyLocked
        {
            get
            {
                return _isCurrentlyLocked;
            }
            set
            {
                _isCurrentlyLocked = value;
            }
        }

        /// <summary>
        /// This returns false whenever either identifier is null. Otherwise it returns true only
        /// when the lock holder differs from lockIdentifier.
        /// </summary>
        public bool IsLockedByAnother(string lockIdentifier)
        {
            if ((_lockedBy == null) || (lockIdentifier == null))
            {
                return false;
            }
            // Uses ordinal, case-sensitive equality, so "userA" and "usera" count as different
            // holders and give true.
            return !_lockedBy.Equals(lockIdentifier);
        }

	public override string ToString()
	{
	return "LockableLazyPersistentObject:" ;
	}

        public void Dispose()
        {
            // Disposing a locked object does not unlock it or throw; it only writes the log entry.
            if (_isCurrentlyLocked)
            {
                Log.Error("DEVELOPMENT ERROR MESSAGE: The ILockableObject was locked when being disposed.  Please ensure that the object is properly unlocked.  {0}", this.ToString());
            }
            // Once this runs, the DBSession property returns null.
            this._session = null;
        }
    }
}
