using System;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// One line of progress that a client operation reports: when it happened, how
	/// important it is and its text. ClientInstance.EmitMessage sends it to the listeners
	/// of MessageEvent.
	/// </summary>
	public class ProgressMessage
	{
		/// <summary>
		/// The importance of a message. Warnings and errors are the ones that callers log
		/// or show in their own colours.
		/// </summary>
		public enum MessageLevel
		{
			Normal		= 0,
			Information	= 1,
			Warning		= 2,
			Error		= 3
		}

		private DateTime _dtWhen;
		private MessageLevel _level;
		private string _strMessage;

		/// <summary>
		/// A message stamped with the current local time.
		/// </summary>
		public ProgressMessage( MessageLevel level, string strMessage )
		{
			_dtWhen = DateTime.Now;
			_level = level;
			_strMessage = ( strMessage != null ) ? strMessage : string.Empty;
		}

		/// <summary>
		/// An informational message.
		/// </summary>
		public ProgressMessage( string strMessage ) : this( MessageLevel.Information, strMessage )
		{
		}

		/// <summary>
		/// When the message was made.
		/// </summary>
		public DateTime When
		{
			get { return _dtWhen; }
		}

		/// <summary>
		/// The importance of the message.
		/// </summary>
		public MessageLevel Level
		{
			get { return _level; }
		}

		/// <summary>
		/// The text of the message.
		/// </summary>
		public string Message
		{
			get { return _strMessage; }
		}

		public override string ToString()
		{
			return string.Format( "[{0}] {1}: {2}", _dtWhen, _level, _strMessage );
		}
	}
}
