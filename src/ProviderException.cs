/*
 * Data-access exception for provider failures that can carry the id of the entity involved. The
 * two constructors taking entityId store it; every other constructor leaves EntityId at zero and
 * otherwise forwards to DataAccessException.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Framework.ErrorHandling;


namespace BrariVan.Core.DataAccess
{
	[Serializable()]
	public class ProviderException : DataAccessException
	{
		private int _entityId;
		
		public ProviderException() : base()
		{
            
		}

		public ProviderException(ErrorCode code,
			 params object[] parameters) :
			 base(code, parameters) {}

		public ProviderException(Exception wrappedException, ErrorCode code, int entityId, params object[] parameters) : 
			base(wrappedException, code, parameters) 
		{
            _entityId = entityId;
		}

		/// <summary>
		/// Passing an int right after the code selects this overload, so that int becomes the
		/// entity id rather than the first message parameter.
		/// </summary>
		public ProviderException(ErrorCode code, int entityId, params object[] parameters) :
			base(code, parameters) 
		{
            _entityId = entityId;
		}

		public ProviderException(Exception wrappedException, ErrorCode code, params object[] parameters) : 
			base(wrappedException, code, parameters) {}
		
		public ProviderException(Exception wrappedException) : 
			base(wrappedException)
		{
			
		}

		protected ProviderException(SerializationInfo info, 
			StreamingContext context) :
			base(info, context)
		{
			
		}    

		public int EntityId
		{
			get
			{
				return this._entityId;
			}
		}
	}
}
