using System;

using BrariVan.Core.Configuration;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common;
using        BrariVan.Utility.Common.Logging;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.DataAccess
{
	/// <summary>
	/// The factory used to create <see cref="DataAccess"/> instances.
	/// </summary>
	/// <since>October 1st, 2004</since>
	/// <version>$Id$</version>
	[System.Diagnostics.DebuggerNonUserCode()]
	public static class DataAccessFactory
	{
		#region Public Methods

		/// <summary>
		/// Gets the Instance Information.
		/// </summary>
		/// <returns>InstanceInformation</returns>
		public static InstanceInformation GetInstanceInformation()
{
			return GetInstance().GetInstanceInformation();
		}

		/// <summary>
		/// Gets a DataAccess instance configured with the default host and port
		/// </summary>
		/// <returns>A DataAccess instance</returns>
		public static DataAccess GetInstance()
{
			return GetInstance( ComponentInstanceType.StandardInstance, null, 0 );
		}

		/// <summary>
		/// Gets a DataAccess instance configured with the host and port specified
		/// </summary>
		/// <param name="host">The host name of the DataAccess instance to retrieve.  If <B>null</B>, the default host is used.</param>
		/// <param name="port">The port on which to connect.  If zero, the default port number is used.</param>
		/// <returns>A DataAccess instance</returns>
		public static DataAccess GetInstance( String host, Int32 port )
{
			return GetInstance( ComponentInstanceType.StandardInstance, host, port );
		}
		#endregion

		#region Private Methods
		private static void InitializeDeploymentInformation()
{
			_wrapperImplementationClass = DataAccess.ConfigurationManager.DeploymentSpec.ImplementationClass;
			_observerClass = DataAccess.ConfigurationManager.DeploymentSpec.ObserverClass;
		}

		/// <summary>
		/// Get an instance of the Data Access. If a host and port are specified here, they
		/// will always be used for getting a connection from the connection pool. Otherwise
		/// the default host and port will be used.
		/// </summary>
		/// <param name="requestedInstanceType">The required instance type</param>
		/// <param name="host">The host name</param>
		/// <param name="port">The port number</param>
		/// <returns>a Data Access instance</returns>
		private static DataAccess GetInstance( ComponentInstanceType requestedInstanceType, String host, Int32 port )
{
			try
{
				// The flag is checked again inside the lock so only one thread reads the
				// deployment settings and resolves types. A failure leaves the flag false, so the
				// next call tries again.
				if ( !_isInitialized )
{
					lock ( FactoryInitializationLock )
{
						if ( !_isInitialized )
{
							InitializeDeploymentInformation();

							if ( ValueUtility.IsEmptyOrNullString( _wrapperImplementationClass ) )
{
								throw new ConfigurationException(	ConfigurationErrorCode.ConfigurationBoostrapError,
																	new object[] { "Implementation class not specified in configuration." } );
							}

							String dataAccessDirectory = ComponentInstanceType.Standard.ToString();
							Stopwatch callStack = Log.TraceIn( DataAccess.ServiceLoggingCategory );

							String[] implementationClassParts = _wrapperImplementationClass.Split( ',' );
							// Example: "A.B.Impl, Asm" becomes "A.B.DataAccessStandard, Asm".
							// Everything after the last dot of the configured type name is
							// replaced. A value with no comma makes index 1 throw, and a type name
							// with no dot makes Substring throw; both are wrapped as a
							// DataAccessException below.
							String wrapperImplementationClassName =	implementationClassParts[ 0 ].Substring( 0, implementationClassParts[ 0 ].LastIndexOf( "." ) ) + 
																	".DataAccess" +
																	dataAccessDirectory + "," +
																	implementationClassParts[ 1 ];
							_wrapperImplementationClassType = Type.GetType( wrapperImplementationClassName );
							if ( _wrapperImplementationClassType == null )
{
								throw new ConfigurationException(	ConfigurationErrorCode.ConfigurationBoostrapError,
																	new object[] { "Cannot load type: " + wrapperImplementationClassName } );
							}

							// The observer is optional; a configured name that cannot be loaded is
							// a bootstrap error, not something to ignore.
							if ( ValueUtility.IsNotEmptyOrNullString( _observerClass ) )
{
								_observerClassType = Type.GetType( _observerClass );
								if ( _observerClassType == null )
{
									throw new ConfigurationException(	ConfigurationErrorCode.ConfigurationBoostrapError,
																		new object[] { "Cannot load type: " + _observerClass } );
								}
							}

							Log.TraceOut( DataAccess.ServiceLoggingCategory, callStack );

							// This is set last, so other threads never see a partly resolved type
							// pair.
							_isInitialized = true;
						}
					}
				}

				DataAccess dataAccess = null;

				// This is only null if initialization never finished, and then the caller receives
				// null.
				if ( _wrapperImplementationClassType != null )
{
					dataAccess = (DataAccess)Activator.CreateInstance( _wrapperImplementationClassType );

					// A null or empty host and a port of zero or less keep the defaults set by the
					// implementation. Both are applied before OnInit, which may depend on them.
					if ( ValueUtility.IsNotEmptyOrNullString( host ) )
{
						dataAccess.Host = host;
					}
					if ( port > 0 )
{
						dataAccess.Port = port;
					}

					dataAccess.OnInit( null );

					if ( _observerClassType != null )
{
						// The first created observer is reused by every later instance. The check
						// is outside the lock, so two threads racing here could each create one.
						if ( Observer == null )
{
							Observer = (AbstractDataAccessObserver)Activator.CreateInstance( _observerClassType );
						}
						dataAccess.Observer = Observer;
					}
				}
				return dataAccess;
			}
			catch ( BaseException )
{
				throw;
			}
			catch ( Exception exception )
{
				Log.Error( DataAccess.ServiceLoggingCategory, exception );
				throw new DataAccessException( exception, ErrorCode.ComponentInitializationError );
			}
		}

		/// <summary>
		/// The observer shared by all created instances
		/// </summary>
		private static AbstractDataAccessObserver Observer
{
			get
{
				return _observer;
			}
			set
{
				_observer = value;
			}
		}
		#endregion

		#region Data Members
		private static object FactoryInitializationLock = new object();

		private static bool _isInitialized;
		private static string _wrapperImplementationClass;
		private static Type _wrapperImplementationClassType;
		private static AbstractDataAccessObserver _observer;
		private static string _observerClass;
		private static Type _observerClassType;
		#endregion
	}
}
