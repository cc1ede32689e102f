/*
 * Event data that carries the object that was deleted.
 */
using System;

namespace BrariVan.Core.DataAccess
{
    public 
		class DeleteEventArgs: EventArgs
	{
	public readonly object DeletedObject;

	public DeleteEventArgs(
		object deletedObject)
		{
		DeletedObject = deletedObject;
		}
	}
}
