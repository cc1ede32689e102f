using System;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
	#region Global Error Codes

	/// <summary>
	/// Encapsulates the ErrorCodes for the Data Access service.  Each ErrorCode is uniquely identified by its <see cref="ErrorCode.Code"/> value.
	/// </summary>
	/// <since>October 1, 2004</since>
	/// <version>$Id$</version>
	[Serializable]
	public sealed class DataAccessErrorCode : ErrorCode
{
		/// <summary>
		/// Constructor availability is restricted since an enumeration of valid instances is supplied.
		/// </summary>
		/// <param name="code">
		/// The String value which uniquely represents this instance of an ErrorCode.
		/// </param>
		private DataAccessErrorCode( string code ) : base ( code )
{
		}

		#region Error Code Definitions

		/// <summary>
		/// An unknown DataAccess error has occurred.
		/// </summary>
		[DefaultErrorMessage( "An unknown DataAccess error has occurred." )]
		public static readonly DataAccessErrorCode UnknownDataAccessError = new DataAccessErrorCode( "Core.DataAccess.001" );


		/// <summary>
		/// An Exception for failing a row-level security restriction occurred.
		/// </summary>
		[DefaultErrorMessage( "A row-level security exception occurred on a Create." )]
		public static readonly DataAccessErrorCode CreateSecurityError = new DataAccessErrorCode( "Core.DataAccess.002" );


		/// <summary>
		/// An Exception for failing a row-level security restriction occurred.
		/// </summary>
		[DefaultErrorMessage( "A row-level security exception occurred on a Update." )]
		public static readonly DataAccessErrorCode UpdateSecurityError = new DataAccessErrorCode( "Core.DataAccess.003" );


		/// <summary>
		/// An Exception for failing a row-level security restriction occurred.
		/// </summary>
		[DefaultErrorMessage( "A row-level security exception occurred on a Delete." )]
		public static readonly DataAccessErrorCode DeleteSecurityError = new DataAccessErrorCode( "Core.DataAccess.004" );


		/// <summary>
		/// A stale object was detected from DataAccess.
		/// </summary>
		[DefaultErrorMessage( "A stale object was detected from DataAccess." )]
		public static readonly DataAccessErrorCode StaleObjectError = new DataAccessErrorCode( "Core.DataAccess.005" );


		/// <summary>
		/// An invalid DBSession instance was passed to a DataAccess method.
		/// </summary>
		[DefaultErrorMessage( "An invalid DBSession instance was passed to a DataAccess method." )]
		public static readonly DataAccessErrorCode InvalidSessionError = new DataAccessErrorCode( "Core.DataAccess.006" );


		/// <summary>
		/// An invalid DBTransaction instance was passed to a DataAccess method.
		/// </summary>
		[DefaultErrorMessage( "An invalid DBTransaction instance was passed to a DataAccess method." )]
		public static readonly DataAccessErrorCode InvalidTransactionError = new DataAccessErrorCode( "Core.DataAccess.007" );


		/// <summary>
		/// An error occurred when attempting to open a new DBSession.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to open a new DBSession." )]
		public static readonly DataAccessErrorCode OpenSessionError = new DataAccessErrorCode( "Core.DataAccess.008" );


		/// <summary>
		/// An error occurred when attempting to close a DBSession.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to close a DBSession." )]
		public static readonly DataAccessErrorCode CloseSessionError = new DataAccessErrorCode( "Core.DataAccess.009" );

		/// <summary>
		/// No connection information found in configuration file
		/// </summary>
		[DefaultErrorMessage( "No connection information found in configuration file" )]
		public static readonly DataAccessErrorCode NoConnectionInformation = new DataAccessErrorCode( "Core.DataAccess.010" );

		/// <summary>
		/// An error occurred when attempting to begin a DBTransaction.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to begin a DBTransaction." )]
		public static readonly DataAccessErrorCode BeginTransactionError = new DataAccessErrorCode( "Core.DataAccess.011" );


		/// <summary>
		/// An error occurred when attempting to commit a DBTransaction.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to commit a DBTransaction." )]
		public static readonly DataAccessErrorCode CommitTransactionError = new DataAccessErrorCode( "Core.DataAccess.012" );


		/// <summary>
		/// An error occurred when attempting to rollback a DBTransaction.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to rollback a DBTransaction." )]
		public static readonly DataAccessErrorCode RollbackTransactionError = new DataAccessErrorCode( "Core.DataAccess.013" );


		/// <summary>
		/// An error occurred when attempting to set a credential context on a database connection.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to set a credential context on a database connection." )]
		public static readonly DataAccessErrorCode SetCredentialError = new DataAccessErrorCode( "Core.DataAccess.014" );


		/// <summary>
		/// An error occurred when attempting to drop a credential context from a database connection.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to drop a credential context from a database connection." )]
		public static readonly DataAccessErrorCode DropCredentialError = new DataAccessErrorCode( "Core.DataAccess.015" );


		/// <summary>
		/// An error occurred when attempting to pessimistically lock an object: {0}:{1}
		/// Parameters:  OBJECT_TYPE, OBJECT_IDENTIFIER.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to pessimistically lock an object: {0}:{1}" )]
		public static readonly DataAccessErrorCode PessimisticLockError = new DataAccessErrorCode( "Core.DataAccess.016" );


		/// <summary>
		/// An unknown error occurred in the DataAccess provider.
		/// </summary>
		[DefaultErrorMessage( "An unknown error occurred in the DataAccess provider." )]
		public static readonly DataAccessErrorCode UnknownProviderError = new DataAccessErrorCode( "Core.DataAccess.017" );


		/// <summary>
		/// An invalid DataAccess Filter parameter was detected.
		/// </summary>
		[DefaultErrorMessage( "An invalid DataAccess Filter parameter was detected." )]
		public static readonly DataAccessErrorCode InvalidFilterParameter = new DataAccessErrorCode( "Core.DataAccess.018" );


		/// <summary>
		/// An invalid DataAccess Filter parameter type was detected.
		/// </summary>
		[DefaultErrorMessage( "An invalid DataAccess Filter parameter type was detected." )]
		public static readonly DataAccessErrorCode InvalidParameterTypeForFilterParameter = new DataAccessErrorCode( "Core.DataAccess.019" );


		/// <summary>
		/// An error occurred during DataAccess initialization.
		/// </summary>
		[DefaultErrorMessage( "An error occurred during DataAccess initialization." )]
		public static readonly DataAccessErrorCode InitializationError = new DataAccessErrorCode( "Core.DataAccess.020" );


		/// <summary>
		/// A null DBSession was passed to a method.
		/// </summary>
		[DefaultErrorMessage( "A null DBSession was passed to a method." )]
		public static readonly DataAccessErrorCode NullSessionError = new DataAccessErrorCode( "Core.DataAccess.021" );


		/// <summary>
		/// A disconnected DBSession was passed to a method expecting a connected DBSession.
		/// </summary>
		[DefaultErrorMessage( "A disconnected DBSession was passed to a method expecting a connected DBSession." )]
		public static readonly DataAccessErrorCode SessionDisconnectedError = new DataAccessErrorCode( "Core.DataAccess.022" );


		/// <summary>
		/// An invalid operation was attempted on a DBSession that currently has a DBTransaction in progress.
		/// </summary>
		[DefaultErrorMessage( "An invalid operation was attempted on a DBSession that currently has a DBTransaction in progress." )]
		public static readonly DataAccessErrorCode TransactionInProgressError = new DataAccessErrorCode( "Core.DataAccess.023" );


		/// <summary>
		/// A connection was requested from a database connection pool in non-blocking mode and the pool was full.  
		/// No connection was available to return.
		/// </summary>
		[DefaultErrorMessage( "A connection was requested from a database connection pool in non-blocking mode and the pool was full.  No connection was available to return." )]
		public static readonly DataAccessErrorCode ConnectionPoolFullError = new DataAccessErrorCode( "Core.DataAccess.024" );


		/// <summary>
		/// An error occurred when retrieving a database connection.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when retrieving a database connection." )]
		public static readonly DataAccessErrorCode GetConnectionError = new DataAccessErrorCode( "Core.DataAccess.025" );


		/// <summary>
		/// An error occurred when returning a database connection to the connection pool.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when returning a database connection to the connection pool." )]
		public static readonly DataAccessErrorCode ReturnConnectionError = new DataAccessErrorCode( "Core.DataAccess.026" );


		/// <summary>
		/// A finder method expected a single returned object.
		/// Parameters: Number or objects returned
		/// </summary>
		[DefaultErrorMessage( "A finder method expected a single returned object but returned {0} object(s)" )]
		public static readonly DataAccessErrorCode ExpectedSingleReturnedObjectError = new DataAccessErrorCode( "Core.DataAccess.027" );


		/// <summary>
		/// No object instance was found for the specified query
		/// </summary>
		[DefaultErrorMessage( "No object instance was found for the specified query." )]
		public static readonly DataAccessErrorCode NoObjectFoundError = new DataAccessErrorCode( "Core.DataAccess.028" );


		/// <summary>
		/// An error occurred when attempting to read the DataAccess Configuration file
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to read the DataAccess Configuration file." )]
		public static readonly DataAccessErrorCode InvalidConfigurationError = new DataAccessErrorCode( "Core.DataAccess.029" );


		/// <summary>
		/// The security credentials passed to DataAccess were null.
		/// </summary>
		[DefaultErrorMessage( "The security credentials passed to DataAccess were null." )]
		public static readonly DataAccessErrorCode NullSecurityCredentialsError = new DataAccessErrorCode( "Core.DataAccess.030" );


		/// <summary>
		/// An error occurred when saving database changes.
		/// </summary>
		[DefaultErrorMessage( "An error occurred when saving database changes." )]
		public static readonly DataAccessErrorCode FlushSessionError = new DataAccessErrorCode( "Core.DataAccess.031" );


		/// <summary>
		/// An error occurred when attempting to start an Auto Log activity
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to start an Auto Log activity" )]
		public static readonly DataAccessErrorCode BeginAutoLogActivityError = new DataAccessErrorCode( "Core.DataAccess.032" );


		/// <summary>
		/// An error occurred when attempting to end an Auto Log activity
		/// </summary>
		[DefaultErrorMessage( "An error occurred when attempting to end an Auto Log activity" )]
		public static readonly DataAccessErrorCode EndAutoLogActivityError = new DataAccessErrorCode( "Core.DataAccess.033" );


		/// <summary>
		/// There was a problem translating the Filter to SQL
		/// </summary>
		[DefaultErrorMessage( "There was a problem translating the Filter to SQL" )]
		public static readonly DataAccessErrorCode FilterTranslationError = new DataAccessErrorCode( "Core.DataAccess.034" );


		/// <summary>
		/// A child DBSession cannot be opened from a DBSession that is not open and connected
		/// </summary>
		[DefaultErrorMessage( "A child DBSession cannot be opened from a DBSession that is not open and connected" )]
		public static readonly DataAccessErrorCode OpenChildDBSessionError = new DataAccessErrorCode( "Core.DataAccess.035" );


		/// <summary>
		/// The DBSession passed to this method was Closed
		/// </summary>
		[DefaultErrorMessage( "The DBSession passed to this method was Closed" )]
		public static readonly DataAccessErrorCode DBSessionWasClosedError = new DataAccessErrorCode( "Core.DataAccess.036" );


		/// <summary>
		/// An error occurred when generating an identifier
		/// Parameters:  CLASS_NAME
		/// </summary>
		[DefaultErrorMessage( "The next generated Identifier could not be retrieved for {0}" )]
		public static readonly DataAccessErrorCode GenerateIdentifierError = new DataAccessErrorCode( "Core.DataAccess.037" );


		/// <summary>
		/// No Provider configuration information was found in the config file
		/// </summary>
		[DefaultErrorMessage( "No Provider configuration information was found in configuration file" )]
		public static readonly DataAccessErrorCode NoProviderConfigurationInformation = new DataAccessErrorCode( "Core.DataAccess.038" );


		/// <summary>
		/// The object could not be locked.  Already locked by another user.
		/// </summary>
		[DefaultErrorMessage( "The object ({0}:{1}) could not be locked.  Already locked by {2}" )]
		public static readonly DataAccessErrorCode EntityLockError = new DataAccessErrorCode( "Core.DataAccess.039" );


		/// <summary>
		/// The object could not be unlocked.
		/// Parameters: (lockee type, lockee identifier)
		/// </summary>
		[DefaultErrorMessage( "The object ({0}:{1}) could not be unlocked." )]
		public static readonly DataAccessErrorCode EntityUnlockError = new DataAccessErrorCode( "Core.DataAccess.040" );


		/// <summary>
		/// The objects could not be unlocked
		/// Parameters: exception returned from lockee-specific unlock plug-in
		/// </summary>
		[DefaultErrorMessage( "The objects could not be unlocked: {0}" )]
		public static readonly DataAccessErrorCode MultipleEntityUnlockError = new DataAccessErrorCode( "Core.DataAccess.041" );


		/// <summary>
		/// A connection was requested from a database connection pool in blocking mode and a timeout occurred.  
		/// No connection was available to return.
		/// </summary>
		[DefaultErrorMessage( "A connection was requested from a database connection pool in blocking mode and a timeout occurred.  No connection was available to return." )]
		public static readonly DataAccessErrorCode BlockingModeTimeoutError = new DataAccessErrorCode( "Core.DataAccess.042" );

		/// <summary>
		/// An unknown error occurred when locking or unlocking a database row.
		/// </summary>
		[DefaultErrorMessage( "An unknown error occurred when locking or unlocking a database row." )]
		public static readonly DataAccessErrorCode UnknownLockingError = new DataAccessErrorCode( "Core.DataAccess.043" );

		/// <summary>
		/// The relocatable database error messages could not be found
		/// </summary>
		[DefaultErrorMessage( "The relocatable database error messages could not be found." )]
		public static readonly DataAccessErrorCode DatabaseErrorMessagesNotFound = new DataAccessErrorCode( "Core.DataAccess.044" );

		/// <summary>
		/// An unknown or unsupported dialect was received.
		/// </summary>
		[DefaultErrorMessage( "Unknown dialect:  {0}" )]
		public static readonly DataAccessErrorCode UnknownDialect = new DataAccessErrorCode( "Core.DataAccess.045" );

		/// <summary>
		/// The object could not be locked because the user does not have permission to lock it.
		/// </summary>
		[DefaultErrorMessage( "The object ({0}:{1}) could not be locked." )]
		public static readonly DataAccessErrorCode EntityLockPermissionError = new DataAccessErrorCode( "Core.DataAccess.046" );
		#endregion
	}
	#endregion
}
