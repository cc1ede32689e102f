/*
 * Exception type for pessimistic locking failures in data access; it adds no state, and every
 * constructor passes its arguments unchanged to the matching DataAccessException constructor.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Framework.ErrorHandling;


namespace BrariVan.Core.DataAccess
{
	[Serializable()]
	public class PessimisticLockException : DataAccessException
	{
		public PessimisticLockException() : base()
		{
						
		}

		public PessimisticLockException(ErrorCode code,
			 params object[] parameters) :
			 base(code, parameters) {}

		public PessimisticLockException(Exception wrappedException,
			ErrorCode code,
			params object[] parameters) : 
			base(wrappedException, code, parameters) {}
		
		public PessimisticLockException(Exception wrappedException) : 
			base(wrappedException)
		{
			
		}

		/// <summary>
		/// Lets the exception be rebuilt when deserialized.
		/// </summary>
		protected PessimisticLockException(SerializationInfo info, 
			StreamingContext context) :
			base(info, context)
		{
			
		}    
	}
}
