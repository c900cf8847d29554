using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Basic information about an attachment.
	/// </summary>
	[Serializable]
	public class MantisItemAttachment
	{
		private int _attID;
		private int _msgID;
		private string _fileName;
		private string _description;
		private int _assigneeUID;
		private int _reporterUID;

		/// <summary>
		/// Creates an empty MantisItemAttachment (XML serialization needs it).
		/// </summary>
		public MantisItemAttachment()
		{
		}

		/// <summary>
		/// Attachment ID.
		/// </summary>
		public int AttID
		{
			get { return _attID; }
			set { _attID = value; }
		}

		/// <summary>
		/// Comment (message) it belongs to.
		/// </summary>
		public int MsgID
		{
			get { return _msgID; }
			set { _msgID = value; }
		}

		/// <summary>
		/// File name.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Item assignee.
		/// </summary>
		public int AssigneeUID
		{
			get { return _assigneeUID; }
			set { _assigneeUID = value; }
		}

		/// <summary>
		/// Item reporter.
		/// </summary>
		public int ReporterUID
		{
			get { return _reporterUID; }
			set { _reporterUID = value; }
		}
	}
}
