/*
 * Holds shared constants for the web application: HTTP status codes, form field, query-string,
 * MIME type and header names, and the setting names used for logging, SQL timeout and session host
 * details.
 */
namespace AlleNo
{
	#region Defines
	public sealed class WebAppDefines
	{
		// HTTP Response codes
		public const int HttpDownloadSuccess = 200;
		/// <summary>
		/// Upload success has the same value as download success, so a status code alone cannot
		/// tell the two apart.
		/// </summary>
		public const int HttpUploadSuccess = 200;
		public const int HttpFileFound = 404;
		public const int HttpInvalidAuth = 401;
		public const int HttpError = 500;


		// Form fields
		public const string LOGIN_NONCE = "LoginNonce";

		// Service extentions
		public const string WEBSERVICEEXT = "ASMX";
		/// <summary>
		/// Extensions are kept upper case and without a leading dot.
		/// </summary>
		public const string WEBAPPEXT = "ASPX";
		public const string RSSFEED = "RSS";

		// Query-string parameters
		public const string QRYPARAM_ATTID = "attid";
		public const string QRYPARAM_ERROR = "error";
		public const string QRYPARAM_MSGID = "msgid";
		public const string QRYPARAM_USER = "user";
		public const string QRYPARAM_USERID = "uid";
		public const string QRYPARAM_USERNAME = "username";
		public const string QRYPARAM_PASS = "pass";
		public const string QRYPARAM_PASSWORD = "password";
		public const string QRYPARAM_TYPE = "type";

		// Mime-Types
		public const string MIMETYPE_OCTET = "application/octet-stream";
		public const string MIMETYPE_UNKNOWN = "application/x-unknown";

		// Http headers
		public const string HTTPHDR_CONTENTLEN = "Content-Length";
		/// <summary>
		/// Lower case, unlike Content-Length; HTTP header names are case-insensitive, so both forms
		/// name the same header.
		/// </summary>
		public const string HTTPHDR_CONTENTDISP = "content-disposition";
		/// <summary>
		/// Parameter name inside the content-disposition header value, not a header of its own.
		/// </summary>
		public const string HTTPHDR_CONTENTDISP_FILENAME = "filename";

		// Log Defs
		public const string LOG_DIRECTORY = "LogDirectory";
		public const string LOG_LEVEL = "LogLevel";
		public const string LOG_OVERWRITEONSTARTUP = "LogOverwriteOnStartup";
		public const string LOG_FILEARCHIVE = "LogArchive";
		public const string LOG_REVERSEDNSLOOKUP = "LogReverseDNSLookup";
		public const string SQL_COMMANDTIMEOUT = "SqlCommandTimeout";
		
		// Session Defs
		public const string SESSION_HOSTNAME = "SessionHostName";
		public const string SESSION_HOSTADDRESS = "SessionHostAddress";

		// Misc Defs
		public const string TRANSFER_ENCODING = "Transfer-Encoding";
		/// <summary>
		/// Value sent in the Transfer-Encoding header when a body is streamed in chunks without a
		/// known Content-Length.
		/// </summary>
		public const string TRANSFER_ENCODING_CHUNKED = "chunked";

		/// <summary>
		/// A private constructor and only constants as members mean the class is used through its
		/// type name and never instantiated.
		/// </summary>
		private WebAppDefines(){}
	}
	#endregion

}
