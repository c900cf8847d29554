using System;
using System.Diagnostics;

namespace MantisLib
{
	/// <summary>
	/// One entry of the Fortress service log: its kind, where the request came from, the message
	/// and an error code. The log manager stamps Timestamp when the entry is queued.
	/// </summary>
	[Serializable]
	public class DNLogEntry
	{
		private DNLogEntryType _type;
		private string _strHostName;
		private string _strHostAddress;
		private string _strUser;
		private string _strMessage;
		private int _nErrorCode;
		private DateTime _dtTimestamp = DateTime.Now;

		/// <summary>
		/// Creates an entry.
		/// </summary>
		public DNLogEntry(DNLogEntryType type, string strHostName, string strHostAddress, string strUser, string strMessage, int nErrorCode)
		{
			_type = type;
			_strHostName = strHostName;
			_strHostAddress = strHostAddress;
			_strUser = strUser;
			_strMessage = strMessage;
			_nErrorCode = nErrorCode;
		}

		/// <summary>
		/// Kind of entry.
		/// </summary>
		public DNLogEntryType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Host name of the client (may be empty).
		/// </summary>
		public string HostName
		{
			get { return _strHostName; }
		}

		/// <summary>
		/// IP address of the client (may be empty).
		/// </summary>
		public string HostAddress
		{
			get { return _strHostAddress; }
		}

		/// <summary>
		/// User login (may be empty).
		/// </summary>
		public string User
		{
			get { return _strUser; }
		}

		/// <summary>
		/// The message.
		/// </summary>
		public string Message
		{
			get { return _strMessage; }
		}

		/// <summary>
		/// Error code (0 when none); the event log uses it as the event ID.
		/// </summary>
		public int ErrorCode
		{
			get { return _nErrorCode; }
		}

		/// <summary>
		/// When the entry was made.
		/// </summary>
		public DateTime Timestamp
		{
			get { return _dtTimestamp; }
			set { _dtTimestamp = value; }
		}

		/// <summary>
		/// The event log kind for this entry: Error and Fatal are errors, Warning a warning,
		/// the rest information.
		/// </summary>
		public EventLogEntryType GetEventLogEntryType()
		{
			switch (_type)
			{
				case DNLogEntryType.Error:
				case DNLogEntryType.Fatal:
					return EventLogEntryType.Error;
				case DNLogEntryType.Warning:
					return EventLogEntryType.Warning;
				default:
					return EventLogEntryType.Information;
			}
		}

		/// <summary>
		/// The entry as one log line (without time): kind, host (address), user, message and
		/// the error code when it is not 0. Empty parts are left out.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(_type == DNLogEntryType.Informational ? "Info" : _type.ToString());
			if (!string.IsNullOrEmpty(_strHostName) || !string.IsNullOrEmpty(_strHostAddress))
			{
				sb.Append(' ');
				sb.Append(string.IsNullOrEmpty(_strHostName) ? _strHostAddress : _strHostName);
				if (!string.IsNullOrEmpty(_strHostName) && !string.IsNullOrEmpty(_strHostAddress) && _strHostName != _strHostAddress)
				{
					sb.AppendFormat(" ({0})", _strHostAddress);
				}
			}
			if (!string.IsNullOrEmpty(_strUser))
			{
				sb.AppendFormat(" {0}", _strUser);
			}
			sb.AppendFormat(": {0}", _strMessage);
			if (_nErrorCode != 0)
			{
				sb.AppendFormat(" (error {0})", _nErrorCode);
			}
			return sb.ToString();
		}
	}
}
