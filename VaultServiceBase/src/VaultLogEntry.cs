/*
 * Holds one server log record: the session's host, address, login and SSL message, plus a code, a
 * message and extra text. Each string field starts as an empty string and Type starts as Error, so
 * the shorter constructors leave those defaults in place. Every property is a plain get/set except
 * Misc, which maps a stored null to an empty string.
 */
using System;

namespace VaultServiceBase
{
	public sealed class VaultLogEntry
	{
		public VaultLogEntry()
		{				
		}
		
		/// <summary>
		/// No constructor sets Timestamp, so it stays at its VaultDateTime default until the setter
		/// is used.
		/// </summary>
		public VaultLogEntry(VaultLogEntryType let, string strSessionHostname, string strSessionHostAddress, 
			string strSessionUserLogin, string strSessionSSLMsg, int nCode, string strMsg, string strMisc)
		{
			_let = let;
			_strSessionHostname = strSessionHostname;
			_strSessionHostAddress = strSessionHostAddress;
			_strSessionUserLogin = strSessionUserLogin;
			_strSessionSSLMsg = strSessionSSLMsg;
			_nErrorCode = nCode;
			_strMsg = strMsg;
			_strMisc = strMisc;
		}

		/// <summary>
		/// Same as the full constructor, but Misc keeps its empty default.
		/// </summary>
		public VaultLogEntry(VaultLogEntryType let, string strSessionHostname, string strSessionHostAddress, 
			string strSessionUserLogin, string strSessionSSLMsg, int nCode, string strMsg)
		{
			_let = let;
			_strSessionHostname = strSessionHostname;
			_strSessionHostAddress = strSessionHostAddress;
			_strSessionUserLogin = strSessionUserLogin;
			_strSessionSSLMsg = strSessionSSLMsg;
			_nErrorCode = nCode;
			_strMsg = strMsg;			
		}

		/// <summary>
		/// Leaves Type at its Error default and Misc empty. Its message parameter fills Message.
		/// </summary>
		public VaultLogEntry(string strSessionHostname, string strSessionHostAddress, 
			string strSessionUserLogin, string strSessionSSLMsg, int nErrorCode, string strErrorMsg)
		{
			_strSessionHostname = strSessionHostname;
				_strSessionHostAddress = strSessionHostAddress;
				_strSessionUserLogin = strSessionUserLogin;
				_strSessionSSLMsg = strSessionSSLMsg;
				_nErrorCode = nErrorCode;
				_strMsg = strErrorMsg;
		}

		public VaultLogEntryType Type
		{
			get
			{
				return _let;
			}
			set
			{
				_let = value;
			}
		}

        public VaultLib.VaultDateTime Timestamp
		{
			get
			{
				return _dtTimestamp;
			}
			set
			{
				_dtTimestamp = value;
			}
		}

		public string SessionHostname
		{
			get
			{
				return _strSessionHostname;
			}
			set
			{
				_strSessionHostname = value;
			}
		}

		public string SessionHostAddress
		{
			get
			{
				return _strSessionHostAddress;
			}
			set
			{
				_strSessionHostAddress = value;
			}
		}

		public string SessionUserLogin
		{
			get
			{
				return _strSessionUserLogin;
			}
			set
			{
				_strSessionUserLogin = value;
			}
		}

		public string SessionSSLMsg
		{
			get
			{
				return _strSessionSSLMsg;
			}
			set
			{
				_strSessionSSLMsg = value;
			}
		}

		public int ErrorCode
		{
			get
			{
				return _nErrorCode;
			}
			set
			{
				_nErrorCode = value;
			}
		}

		public string Message
		{
			get
			{
				return _strMsg;
			}
			set
			{
				_strMsg = value;
			}
		}

		public string Misc
		{
			get
			{
				// A null stored in Misc reads back as empty, so readers never get null here. The
				// other string properties return null if null was passed in.
				if (_strMisc == null)
                {
					return string.Empty;
                }
				return _strMisc;
			}
			set
			{
				_strMisc = value;
			}
		}
		 		
		private VaultLib.VaultDateTime	_dtTimestamp;

		private int				_nErrorCode;

		private VaultLogEntryType _let = VaultLogEntryType.Error;

		private string _strSessionHostname = String.Empty;

		private string _strSessionHostAddress = String.Empty;

		private string _strSessionUserLogin = String.Empty;

		private string _strSessionSSLMsg = String.Empty;

		private string _strMsg = String.Empty;
	
		private string _strMisc = String.Empty;
	}
}
