namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Interface that indicates that the implementing object can be locked and unlocked.
    /// </summary>
    public interface ILockableObject
    {
        /// <summary>
        /// Gets or sets the user credentials token that locked this object.  When this
        /// object is locked, the provider should respect the lock only when the
        /// incoming credential matches the LockOnject's lockedBy object.
        /// </summary>
        string LockedBy { get; set; }

        /// <summary>
        /// The VOM Framework uses this flag to determine if the object was locked by itself when being unlocked.
        /// </summary>
        bool WasLocked { get; set; }

        /// <summary>
        /// The VOM Framework uses this flag to determine if this object is already locked by the requester when the requester asked to lock it.
        /// </summary>
        bool WasAlreadyLockedBySelf { get; set; }

        /// <summary>
        /// The VOM Framework sets this flag when this object is locked and unset when this object is unlocked.
        /// </summary>
        bool IsCurrentlyLocked { get; set; }
    }
}
