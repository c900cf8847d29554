using System;

namespace VaultServiceSQL
{
    /// <summary>
    /// Log levels and result-set column numbers the data methods use with a VaultSqlConn.
    /// </summary>
    public partial class VaultSqlConn
    {
        #region Log levels...

        /// <summary>
        /// The log level (GetLogLevel) at which the data methods log their start and end: the log
        /// manager's full level.
        /// </summary>
        public const int LOG_LEVEL_DEBUG = (int)VaultServiceBase.VaultLogLevel.VAULT_LOG_FULL;

        /// <summary>
        /// Log levels at which extra detail is logged.
        /// </summary>
        public enum LoggingLevel
        {
            /// <summary>Requests and their XML are logged (the log manager's full level).</summary>
            XmlRequest = (int)VaultServiceBase.VaultLogLevel.VAULT_LOG_FULL
        }

        #endregion

        #region Result-set columns...

        /// <summary>
        /// Type flag of a file in the object flags column (1 folder, 2 file, 4 branched, 8 snapshot,
        /// 16 virtual).
        /// </summary>
        public const int OBJECT_TYPE_FLAG_FILE = 2;

        /// <summary>Plugin rows: the callback URL column.</summary>
        public const int nPLUGIN_RECORD_URL_COL = 0;
        /// <summary>Plugin rows: the plugin type (name) column.</summary>
        public const int nPLUGIN_RECORD_TYPE_COL = 1;
        /// <summary>Plugin rows: the event mask column (bigint).</summary>
        public const int nPLUGIN_RECORD_EVENTS_COL = 2;
        /// <summary>Plugin rows: the active column (bit).</summary>
        public const int nPLUGIN_RECORD_ACTIVE_COL = 3;

        /// <summary>Share hint rows: the parent path hash (binary, 16 bytes); first, as the rows are read with SequentialAccess.</summary>
        public const int nSHARE_HINTS_GUID_COL = 0;
        /// <summary>Share hint rows: the shared object's ID (bigint).</summary>
        public const int nSHARE_HINTS_ID_COL = 1;
        /// <summary>Share hint rows: the value the hint keeps as its object version (bigint).</summary>
        public const int nSHARE_HINTS_FLAGS_COL = 2;
        /// <summary>Share hint rows: the ID of the folder holding the share (bigint).</summary>
        public const int nSHARE_HINTS_OWNER_ID_COL = 3;
        /// <summary>Share hint rows: that folder's object version (bigint).</summary>
        public const int nSHARE_HINTS_FILE_VER_ID_COL = 4;
        /// <summary>Share hint rows: the parent path (text).</summary>
        public const int nSHARE_HINTS_NAME_COL = 5;
        /// <summary>Share hint rows: when the share was made (datetime, UTC).</summary>
        public const int nSHARE_HINTS_SHARE_DATE_COL = 6;
        /// <summary>Share hint rows: the value the hint keeps as its deletion ID (bigint; 0 when not deleted).</summary>
        public const int nSHARE_HINTS_SOURCE_VER_ID_COL = 7;

        #endregion
    }
}
