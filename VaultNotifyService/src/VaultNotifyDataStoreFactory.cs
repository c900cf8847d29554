namespace VaultNotifyService
{
    using System;

    /// <summary>
    /// Creates the data store the notification manager works through.
    /// </summary>
    internal static class VaultNotifyDataStoreFactory
    {
        /// <summary>
        /// Kinds of data store.
        /// </summary>
        public enum VaultNotifyDataStoreType
        {
            /// <summary>
            /// SQL Server through SqlClient (VaultNotifyServiceSQL).
            /// </summary>
            vndstypeSQLClient = 0
        }

        /// <summary>
        /// Default SQL command timeout in seconds when the setting is missing or not a number.
        /// </summary>
        public const int DefaultCommandTimeout = 720;

        /// <summary>
        /// Returns the data store over the notify, source-control, work-item and master databases.
        /// </summary>
        /// <param name="strCmdTimeout">SQL command timeout in seconds, as text from the settings.</param>
        public static IVaultNotifyDataStore CreateVaultNotifyDataStore(VaultNotifyDataStoreType type, string strNtfyConnection, string strSccConnection,
                                                                        string strWiConnection, string strMstrConnection, string strCmdTimeout)
        {
            int nCmdTimeout;
            if (!int.TryParse(strCmdTimeout, out nCmdTimeout) || nCmdTimeout < 0)
            {
                nCmdTimeout = DefaultCommandTimeout;
            }

            switch (type)
            {
                case VaultNotifyDataStoreType.vndstypeSQLClient:
                    return VaultNotifyServiceSQL.CreateVaultNotifyServiceSQL(strNtfyConnection, strSccConnection, strWiConnection, strMstrConnection, nCmdTimeout);
                default:
                    throw new ArgumentException(string.Format("Unknown notification data store type {0}.", type), "type");
            }
        }
    }
}
