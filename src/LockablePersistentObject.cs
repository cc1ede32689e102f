using System;
using System.Xml.Serialization;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
	/// <summary>
	/// This type represents a <see cref="PersistentObject"/> 
	/// that can be locked.  
	///  </summary>
	[Serializable]
  [XmlType(Namespace = "http://tempuri.org/")]
	public class LockablePersistentObject : ILockableObject, IDisposable
		{
    /// <summary>
    /// These are plain in-memory flags; nothing in this class sets them from the database.
    /// </summary>
    private bool _isCurrentlyLocked;
    private string _lockedBy;
    private bool _wasLocked;
    private bool _wasAlreadyLockedBySelf;

    /// <summary>
    /// initializer
    /// </summary>
    public LockablePersistentObject()
		{
		}

    /// <summary>
    /// lock identifier
    /// </summary>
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

    /// <summary>
    /// bool indicating if object was already locked by the current user before the call to lock.
    /// </summary>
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

    /// <summary>
    /// bool indicating if object was locked before call to lock.
    /// </summary>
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
    /// Checks to see if the object is locked by a different person
    /// </summary>
    /// <returns>True if the object is locked by someone else</returns>
    public bool IsLockedByAnother(string lockIdentifier)
    {
      // A null on either side means "not locked by another".
      if (_lockedBy == null || lockIdentifier == null)
      {
        return false;
      }

      return !_lockedBy.Equals(lockIdentifier);
    }

    public override string ToString()
    {
      return "LockablePersistentObject:";
    }

    /// <summary>
    /// Aids in ensuring the developers have properly unlocked things.  If the object is still locked
    /// in its destructor log a message.
    /// </summary>
    public void Dispose()
    {
      // This only logs. It does not unlock, and it runs only when Dispose is called explicitly or
      // through using.
      if (_isCurrentlyLocked)
      {
        Log.Error("DEVELOPMENT ERROR MESSAGE: The ILockableObject was locked when being disposed.  Please ensure that the object is properly unlocked.  {0}",ToString());
      }
    }
	}
}
