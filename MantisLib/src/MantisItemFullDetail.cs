using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item with its comments, attachments and time log.
	/// </summary>
	[Serializable]
	public class MantisItemFullDetail : MantisItemExpanded
	{
		private int _msgID;
		private MantisItemCommentColl _comments;
		private MantisItemAttachmentColl _attachments;
		private MantisItemTimeLogEntryFullDetailColl _timeLogEntries;

		/// <summary>
		/// Creates an empty MantisItemFullDetail (XML serialization needs it).
		/// </summary>
		public MantisItemFullDetail()
		{
		}

		/// <summary>
		/// Message ID of the description.
		/// </summary>
		public int MsgID
		{
			get { return _msgID; }
			set { _msgID = value; }
		}

		/// <summary>
		/// Comments.
		/// </summary>
		public MantisItemCommentColl Comments
		{
			get { return _comments; }
			set { _comments = value; }
		}

		/// <summary>
		/// Attachments of the description.
		/// </summary>
		public MantisItemAttachmentColl Attachments
		{
			get { return _attachments; }
			set { _attachments = value; }
		}

		/// <summary>
		/// Time log entries.
		/// </summary>
		public MantisItemTimeLogEntryFullDetailColl TimeLogEntries
		{
			get { return _timeLogEntries; }
			set { _timeLogEntries = value; }
		}
	}
}
