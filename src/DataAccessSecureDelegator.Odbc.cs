/*
 * Configures ODBC data sources through the Windows ODBC installer library. ConfigureDSN passes the
 * driver, the action and the attribute string to SQLConfigDataSource, and when that fails it asks
 * SQLInstallerError for the first queued error so it can be logged. CreateBrariVanDSN adds a
 * system DSN from the provider's configured attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

using BrariVan.Core.Credential;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.DataAccess
{
    public partial class DataAccessSecureDelegator
    {
        [DllImport("odbccp32.dll", CharSet = CharSet.Ansi)]
        static extern bool SQLConfigDataSource(IntPtr hwndParent, ushort fRequest, string lpszDriver, string lpszAttributes);

        [DllImport("odbccp32.dll", CharSet = CharSet.Ansi)]
        static extern short SQLInstallerError(ushort iError, out uint pfErrorCode, StringBuilder lpszErrorMsg, ushort cbErrorMsgMax, out ushort pcbErrorMsg);

        /// <summary>
        /// Runs the ODBC installer's SQLConfigDataSource; when it fails, the installer's first
        /// error message is logged.
        /// </summary>
        public bool ConfigureDSN(string driverName, DsnAction dsnAction, string attributes)
        {
            // A zero window handle means the installer shows no dialog. The DsnAction value is
            // passed as the numeric request code.
            bool result = SQLConfigDataSource(IntPtr.Zero, (ushort)dsnAction, driverName, attributes);
            if (!result)
            {
                uint errorCode;
                ushort length;
                StringBuilder message = new StringBuilder(512);
                // Index 1 reads the first error the installer queued. The message is cut to the
                // builder's 512-character capacity.
                SQLInstallerError(1, out errorCode, message, (ushort)message.Capacity, out length);
                Log.Error("ConfigureDSN {0} for driver {1} failed ({2}): {3}", dsnAction, driverName, errorCode, message);
            }
            return result;
        }

        /// <summary>
        /// Adds the configured system DSN for the SQL Server driver.
        /// </summary>
        public bool CreateBrariVanDSN()
        {
            // Provider is the static ProviderState, so the first call builds the provider state if
            // it has not been built yet.
            return ConfigureDSN(DataAccessConstants.DsnSQLServerDriveName, DsnAction.ODBC_ADD_SYS_DSN, Provider.General.DsnAttributes);
        }
    }
}
