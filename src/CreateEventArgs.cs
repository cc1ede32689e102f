using System;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Create event arg holding the newly created object
    /// </summary>
    public class CreateEventArgs : EventArgs
    {
        /// <summary>
        /// The newly created object
        /// </summary>
        public readonly Object CreatedObject;

        /// <summary>
        /// Constructor requiring the newly created object
        /// </summary>
        /// <param name="createdObject">The newly created object</param>
        public CreateEventArgs(Object createdObject)
        {
            // This may be null; no check is made.
            CreatedObject = createdObject;
        }
    }
}
