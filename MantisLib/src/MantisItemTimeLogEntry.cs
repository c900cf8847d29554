using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A time log entry of an item.
	/// </summary>
	[Serializable]
	public class MantisItemTimeLogEntry
	{
		private int _timeLogEntryID;
		private int _timeLogUID;
		private DateTime _timeLogDate;
		private int _timeLogTypeID;
		private int _timeLogDurationValue;
		private int _timeLogDurationUnitID;
		private int _timeLogDurationTotalMinutes;
		private string _timeLogComment;

		/// <summary>
		/// Creates an empty MantisItemTimeLogEntry (XML serialization needs it).
		/// </summary>
		public MantisItemTimeLogEntry()
		{
		}

		/// <summary>
		/// Entry ID.
		/// </summary>
		public int TimeLogEntryID
		{
			get { return _timeLogEntryID; }
			set { _timeLogEntryID = value; }
		}

		/// <summary>
		/// User who logged.
		/// </summary>
		public int TimeLogUID
		{
			get { return _timeLogUID; }
			set { _timeLogUID = value; }
		}

		/// <summary>
		/// Date of the work.
		/// </summary>
		public DateTime TimeLogDate
		{
			get { return _timeLogDate; }
			set { _timeLogDate = value; }
		}

		/// <summary>
		/// Kind of work.
		/// </summary>
		public int TimeLogTypeID
		{
			get { return _timeLogTypeID; }
			set { _timeLogTypeID = value; }
		}

		/// <summary>
		/// Duration in units.
		/// </summary>
		public int TimeLogDurationValue
		{
			get { return _timeLogDurationValue; }
			set { _timeLogDurationValue = value; }
		}

		/// <summary>
		/// Unit of the duration.
		/// </summary>
		public int TimeLogDurationUnitID
		{
			get { return _timeLogDurationUnitID; }
			set { _timeLogDurationUnitID = value; }
		}

		/// <summary>
		/// Duration in minutes.
		/// </summary>
		public int TimeLogDurationTotalMinutes
		{
			get { return _timeLogDurationTotalMinutes; }
			set { _timeLogDurationTotalMinutes = value; }
		}

		/// <summary>
		/// Comment.
		/// </summary>
		public string TimeLogComment
		{
			get { return _timeLogComment; }
			set { _timeLogComment = value; }
		}
	}
}
