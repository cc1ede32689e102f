namespace BrariVan.Core.DataAccess
{
    using System;

    /// <summary>
    /// Constants used by DataAccess.
    /// </summary>
    public static class AutoLogActivityConstants
    {
        /// <summary>
        /// These values are identifiers, so each must stay distinct.
        /// </summary>
        public const int SaveAsset = 1;

        public const int SaveWorkOrder = 2;

        public const int PromoteAssignment = 3;
    }

    /// <summary>
    /// Database blocking override type.
    /// </summary>
    public enum BlockMode
    {
        /// <summary>
        /// Numbering starts at 1, so default(BlockMode) is 0 and matches no named member.
        /// </summary>
        Blocking = 1,
        NonBlocking = 2,
    }

    public enum ConnectionType
    {
        /// <summary>
        /// Starts at 1 like BlockMode, so an unassigned value is not Connected.
        /// </summary>
        Connected = 1,
        Disconnected = 2,
    }

    public enum DBSessionType
    {
        /// <summary>
        /// Default is 0, so an unassigned field or default(DBSessionType) means Default.
        /// </summary>
        Default = 0,
        System = 1
    }

    public enum DBConnectionType
    {
        Default = 0,
        System = 1
    }

    /// <summary>
    /// Types of timestamps for use with the DataAccess interface.
    /// </summary>
    public enum DateTimeType
    {
        /// <summary>
        /// Default.  Stored time is assumed to be UTC and the conversion out is from UTC to client time.
        /// </summary>
        ClientUTC = 0,

        /// <summary>
        /// Stored time is assumed to be UTC and the conversion out is from UTC to server time.
        /// </summary>
        ServerUTC = 1,

        /// <summary>
        /// Stored time is assumed to be in client time and the conversion out is from client time to UTC time.
        /// </summary>
        ClientLocal = 2,

        /// <summary>
        /// Stored time is assumed to be in server time and the conversion out is from sever time to UTC time.
        /// </summary>
        ServerLocal = 3
    }

    /// <summary>
    /// ODBC DSN action type.
    /// </summary>
    public enum DsnAction
    {
        /// <summary>
        /// Values match the ODBC installer request codes of the same names, so renumbering them
        /// would change the action performed.
        /// </summary>
        ODBC_ADD_DSN = 1,
        ODBC_CONFIG_DSN = 2,
        ODBC_REMOVE_DSN = 3,
        ODBC_ADD_SYS_DSN = 4,
        ODBC_CONFIG_SYS_DSN = 5,
        ODBC_REMOVE_SYS_DSN = 6
    }

    /// <summary>
    /// Type of exception that was thrown.
    /// </summary>
    public enum SecurityExceptionType
    {
        /// <summary>
        /// None is 0, so an unassigned value means no exception type.
        /// </summary>
        None = 0,

        Create = 1,

        Delete = 2,

        Update = 3
    }
}
