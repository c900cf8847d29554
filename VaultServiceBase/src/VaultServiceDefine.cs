using System.Globalization;

namespace VaultServiceBase
{
	/// <summary>
	/// The VaultServiceDefine contains definitions of constants commonly used throughout the 
	/// Vault Service.
	/// </summary>
	/// 
    public class VaultServiceDefine
    {
        // VAULT
        public const int AdminGroupID = 1;

        // ServiceResxManager resource names:

        /// <summary>
        /// This is the name of the resource string for the serialized ServerOptions object.
        /// </summary>
        public const string ServerOptions = "ServerOptions";
		/// <summary>
		/// The strings below are lookup keys, not values. Changing one breaks any stored setting or
		/// resource that uses the old name.
		/// </summary>
		public const string AppServerSettings = "AppServerSettings";
        public const string AppServerEndingSessionMgr = "AppServerEndingSessionMgr";
        public const string SccConnectStringRes = "ConnectString";
        public const string IdxConnectStringRes = "SGIndex_ConnectString";
        public const string NotifyConnectStringRes = "SGNotify_ConnectString";
        public const string SecurityToken = "SecurityToken";
        public const string AppPublicKey = "PublicKey";
        public const string AppRSAKey = "RSAKey";
        public const string TreeManager = "TreeManager";
        public const string LogManager = "LogManager";
        public const string FileCacheManager = "FileCacheManager";
        public const string FileCacheEnabledRes = "FileCacheEnabled";
        public const string FileCacheDiskSizeRes = "FileCacheDiskSizeMb";
        public const string FileCacheDirectoryRes = "FileCachePath";
		public const string CachingStrategyRes = "CachingStrategy";
		public const string WorkingDirectoryRes = "WorkingDirectory";		
		public const string AuthHeaderRes = "AuthHeader";
		public const string VaultContentTypeRes = "VaultContentType";
		public const string DownloadQryParamRes = "DownloadQryParam";
		public const string TxQryParamRes = "TxQryParam";
		public const string FileQryParamRes = "FileQryParam";
        public const string ShelveQryParamRes = "ShelveQryParam";
        public const string CRCQryParam = "CRC";
		public const string DBBufferSizeKBRes = "DBBufferSizeKB";
		public const string WebBufferSizeBytesRes = "WebBufferSizeBytes";
        public const string TreeManagerSizeRes = "TreeManagerSize";
		public const string ChainLimitRes = "ChainLimit";
		public const string FullTextRes = "FullText";
		public const string VaultContentLengthHeaderRes = "VaultContentLengthHeader";
		public const string TempVarRes = "TempVar";
		public const string VaultFileExtensionRes = "VaultFileExtension";
		public const string InvalidFileFolderCharsRes = "InvalidFileFolderChars";
		public const string InvalidUserCharsRes = "InvalidUserChars";

		// WebResxManager resource names
		public const string ErrorResManagerRes = "ErrorResManagerRes";
		/// <summary>
		/// Key of the resource manager for database messages.
		/// </summary>
		public const string DBResManagerRes = "DBResManagerRes";

        // NOTE: "ServiceResManagerRes" is misnamed -- it refers to the RESX file that contains
		//       the mapping of Status/Error Return Codes to their respective text resources.
        //       "StatusCodeResManagerRes"?? is just as misnamed, because that would be the name
		//       of the resource manager for the Status/Error Return Codes and NOT the name of
		//       the RESX file (which is under the control of the resource manager).
        public const string ServiceResManagerRes = "ServiceResManagerRes"; 
		
		// LogManager's resource names
		public const string LogFileDefault = @"%SYSTEMROOT%\temp\sgvault\sgvault.log";
		/// <summary>
		/// The LogFileDefault path above still contains an environment variable that must be
		/// expanded before use.
		/// </summary>
		public const string LogResManagerRes = "LogResManagerRes";
		public const string LogLevelRes = "LogLevel";
		public const string LogArchiveRes = "ArchiveLog";
		public const string LogReverseDNSLookupRes = "LogReverseDNSLookup";
		public const string LogFilePathRes = "LogFilePath";
        public const string OverWriteLogRes = "OverWriteLog";
        public const string GetFileCheckBatchSizeRes = "GetFileCheckBatchSize";

		
		// ServerPaths
		public const string ServerPath = "ServerPath";
		/// <summary>
		/// Names of server path entries used for transaction and download begin and end calls.
		/// </summary>
		public const string BeginTx = "BeginTx";
		public const string EndTx = "EndTx";
		public const string BeginDownload = "BeginDownload";
		public const string EndDownload = "EndDownload";

		/// <summary>
		/// This is the history index file extension name -- generated for a host computer when
		///  the ExportHistory(...) method if invoked.
		/// </summary>
		public const string VaultHistoryIndexFileExtensionRes = "VaultHistoryIndexFileExtension";

		/// <summary>
		/// This is the history query result file extension name -- generated for a host
		/// computer once the ProcessExportHistory method has been invoked.
		/// </summary>
		public const string VaultHistoryQueryFileExtensionRes = "VaultHistoryQueryFileExtension";

		public const string SystemMemoryKB = "SystemMemoryKB";

		/// <summary>
		/// This parameter contains the value used to set the SQL Server command time-out value.
		/// </summary>
		public const string SqlCommandTimeoutRes = "SqlCommandTimeout";

		/// <summary>
		/// This parameter defines the folder tree save interval value.
		/// </summary>
		public const string SaveFullTreeIntervalRes = "SaveFullTreeInterval";

		public const string CultureInfo = "CultureInfo";

		public const string VerifyTreeIntegrityRes = "VerifyTreeIntegrity";

		/// <summary>
		/// This parameter defines the maximum number of files that a client can download in one batch.
		/// </summary>
		public const string MaxDownloadRes = "MaxDownload";

		/// <summary>
		/// The spelling "Compresion" is the actual key. Correcting it would stop existing settings
		/// from being found.
		/// </summary>
		public const string TreeDeltaCompressionThresholdRes = "TreeDeltaCompresionThreshold";

		public const string Plugins = "Plugins";

		public const string DelayThresholdRes = "DelayThreshold";
		public const string DelayDurationSecondsRes = "DelayDurationSeconds";

		public const string CheckoutListDaysToExpireRes = "CheckoutListDaysToExpire";

        public const string AllowRepositoriesRes = "AllowRepositories";

		public const string StrictCheckoutListFilteringRes = "StrictCheckoutListFiltering";

		public const string FiFWordChars = "FiFWordChars";

        /// <summary>
        /// Names of the login token and login attempt entries.
        /// </summary>
        public const string LoginToken = "LoginToken";
        public const string LoginAttempts = "LoginAttempts";
		// Application state keys
		public const string HistoryQueries = "HistoryQueries";

        /// <summary>
        /// Key names for cached user repository access, repository info and the email settings
        /// session token.
        /// </summary>
        public const string UserRepositoryAccess = "UserRepositoryAccess";
        public const string RepositoryInfoCache = "RepositoryInfoCache";
        public const string EmailSettingsSessionToken = "EmailSettingsSessionToken";
        // Session state keys
        public const string SessionLoginInfo = "SessionLoginInfo";
        /// <summary>
        /// Session state keys. SessionTx maps to "TransactionID", not to its own name.
        /// </summary>
        public const string SessionToken = "SessionToken";
        public const string SessionLastMod = "SessionLastMod";
        public const string SessionTx = "TransactionID";
		public const string SessionDownload = "Download";
		public const string SessionUpload = "Upload";
        public const string SessionAdmin = "SessionAdmin";
        public const string SessionShelve = "SessionShelve";

        /// <summary>
        /// Fixed character position of the token within a string. 36 is the length of a hyphenated
        /// GUID.
        /// </summary>
        public const int TokenPos = 36;

        // HTTP downloading Response codes
		public const int HttpDownloadSuccess = 200;
		/// <summary>
		/// Upload and download share status values, so a code alone does not tell which operation
		/// produced it.
		/// </summary>
		public const int HttpUploadSuccess = 200;
        public const int HttpBadRequest = 400;
		public const int HttpInvalidAuth = 401;
		public const int HttpDownloadNotFound = 404;
		public const int HttpUploadNotFound = 404;
        public const int HttpResourceConflict = 409;
        /// <summary>
        /// 410 Gone marks a file that was obliterated, as distinct from 404 not found.
        /// </summary>
        public const int HttpDownloadFileObliterated = 410;
		public const int HttpDownloadDBError = 500;
		public const int HttpUploadError = 500;

		/// <summary>
		/// Compile-time build flags. Only one is true, and code that branches on them is fixed when
		/// it is compiled.
		/// </summary>
		public const bool PublicPreview = true;
		public const bool Demo = false;
		public const bool Release = false;
		public const string SimpleSerials = "SimpleSerials";
		public const string GoldSerials = "GoldSerials";

        /// <summary>
        /// Type names in namespace.class form used to identify the index and notify plugins.
        /// </summary>
        public const string VaultIndexPluginName = "VaultIndexService.VaultIndexService";
        public const string VaultNotifyPluginName = "VaultNotifyService.VaultNotifyService";
	}
}
