using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A time log entry with its display strings and a result code.
	/// </summary>
	[Serializable]
	public class MantisItemTimeLogEntryFullDetail : MantisItemTimeLogEntry
	{
		private string _timeLogUserLogin;
		private string _timeLogTypeDisplay;
		private string _timeLogDurationUnitDisplay;
		private string _timeLogDurationDisplay;
		private string _timeLogDateDisplay;
		private int _statusCode;

		/// <summary>
		/// Creates an empty MantisItemTimeLogEntryFullDetail (XML serialization needs it).
		/// </summary>
		public MantisItemTimeLogEntryFullDetail()
		{
		}

		/// <summary>
		/// Login of the user.
		/// </summary>
		public string TimeLogUserLogin
		{
			get { return _timeLogUserLogin; }
			set { _timeLogUserLogin = value; }
		}

		/// <summary>
		/// Label of the kind of work.
		/// </summary>
		public string TimeLogTypeDisplay
		{
			get { return _timeLogTypeDisplay; }
			set { _timeLogTypeDisplay = value; }
		}

		/// <summary>
		/// Label of the unit.
		/// </summary>
		public string TimeLogDurationUnitDisplay
		{
			get { return _timeLogDurationUnitDisplay; }
			set { _timeLogDurationUnitDisplay = value; }
		}

		/// <summary>
		/// Duration and unit for display.
		/// </summary>
		public string TimeLogDurationDisplay
		{
			get { return _timeLogDurationDisplay; }
			set { _timeLogDurationDisplay = value; }
		}

		/// <summary>
		/// Date for display.
		/// </summary>
		public string TimeLogDateDisplay
		{
			get { return _timeLogDateDisplay; }
			set { _timeLogDateDisplay = value; }
		}

		/// <summary>
		/// Result of adding, changing or deleting this entry.
		/// </summary>
		public int StatusCode
		{
			get { return _statusCode; }
			set { _statusCode = value; }
		}
	}
}
