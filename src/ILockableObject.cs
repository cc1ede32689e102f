namespace BrariVan.Core.DataAccess
{
	/// <summary>
	/// This interface provides functions that are useful
	/// for locking objects in the database (the pessimistic
	/// locking).  
	/// <br/>
	/// The points substantiating this design are:
	/// <br/>
	/// - If an object locks itself, you can't verify the lock
	///   before you save the object
	/// <br/>
	/// - The lock tells the locker how many days the lock 
	///   must expire at, which is more flexible than hardcoding
	///   the expiration time (in here or in the database, which
	///   is hard to change)
	/// <br/>
	/// - because of this, a client must be able to lock, unlock,
	///   verify locks.  
	/// <br/>
	/// A boolean value (for reasonably good performance)
	/// is remembered in order to see if a lock has to be
	/// recovered or shouldn't since it was already locked 
	/// before an attempt to lock.
	/// 
	/// </summary>
    public interface ILockableObject
  {
    /// <summary>
    /// A string to identify who has locked this.  This string 
    /// has no restriction except that it should be a field that we
    /// can later enter to lock screens.
    /// <br/>
    /// In the past it worked with a user control on the client
    /// but I put it here to make it easier to simply pass a string
    /// to lock the object.
    /// </summary>
    string LockedBy { get; set; }

    /// <summary>
    /// This boolean reflects whether or not the object
    /// was already locked by the LockedBy value (assuming
    /// the object was locked before an attempt to lock by 
    /// that value.  Even if it was already locked the LockedBy field
    /// would still be modified in the case it has never been locked
    /// (for other reports accessing the label that are factored to differentiate
    /// normal lockers from locking machines)
    /// </summary>
    bool WasAlreadyLockedBySelf { get; set; }

    /// <summary>
    /// A boolean value indicating if upon locking the object, the object was already locked.
    /// <br/>
    /// WasAlreadyLockedBySelf may also be false in this case!!
    /// </summary>
    bool WasLocked { get; set;}

    /// <summary>
    /// This boolean value indicates whether or not the object is currently locked.
    /// You should ask before you lock an object and then when you want to save an object
    /// that you previously locked, you should verify that it is still your lock'.
    /// </summary>
    bool IsCurrentlyLocked { get; set; }

    /// <summary>
    /// Checks to see if the object is locked by another
    /// </summary>
    /// <returns>True if the object is locked by someone else</returns>
    bool IsLockedByAnother(string lockIdentifier);
    
  }
}
