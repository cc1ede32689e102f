/*
 * Event data carrying one object, set once by the constructor and exposed as a readonly field.
 */
namespace BrariVan.Core.DataAccess
{
    using System;

    public class UpdateEventArgs : EventArgs
    {
        public readonly object UpdatedObject;

        public UpdateEventArgs(object updatedObject)
        {
            this.UpdatedObject = updatedObject;
        }
    }
}
