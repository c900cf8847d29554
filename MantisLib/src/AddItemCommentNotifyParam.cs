using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// What an event notification needs after a comment was added: who, the comment and the item it belongs to.
	/// </summary>
	[Serializable]
	public class AddItemCommentNotifyParam
	{
		private int _uid;
		private string _userLogin;
		private string _hostName;
		private string _hostAddress;
		private MantisItemComment _comment;
		private int _itemID;
		private AccessType _itemAccessType;
		private string _itemDescription;
		private int _projectID;
		private string _projectName;
		private int _assigneeID;
		private string _assigneeLogin;
		private int _reporterID;
		private string _reporterLogin;

		/// <summary>
		/// Creates an empty AddItemCommentNotifyParam (XML serialization needs it).
		/// </summary>
		public AddItemCommentNotifyParam()
		{
		}

		/// <summary>
		/// Creates a AddItemCommentNotifyParam from the given values.
		/// </summary>
		public AddItemCommentNotifyParam(int uid, string userLogin, string hostName, string hostAddress, MantisItemComment comment, int itemID, AccessType itemAccessType, string itemDescription, int projectID, string projectName, int assigneeID, string assigneeLogin, int reporterID, string reporterLogin)
		{
			_uid = uid;
			_userLogin = userLogin;
			_hostName = hostName;
			_hostAddress = hostAddress;
			_comment = comment;
			_itemID = itemID;
			_itemAccessType = itemAccessType;
			_itemDescription = itemDescription;
			_projectID = projectID;
			_projectName = projectName;
			_assigneeID = assigneeID;
			_assigneeLogin = assigneeLogin;
			_reporterID = reporterID;
			_reporterLogin = reporterLogin;
		}

		/// <summary>
		/// User who commented.
		/// </summary>
		public int UID
		{
			get { return _uid; }
			set { _uid = value; }
		}

		/// <summary>
		/// Login of that user.
		/// </summary>
		public string UserLogin
		{
			get { return _userLogin; }
			set { _userLogin = value; }
		}

		/// <summary>
		/// Client host name (may be null).
		/// </summary>
		public string HostName
		{
			get { return _hostName; }
			set { _hostName = value; }
		}

		/// <summary>
		/// Client address (may be null).
		/// </summary>
		public string HostAddress
		{
			get { return _hostAddress; }
			set { _hostAddress = value; }
		}

		/// <summary>
		/// The comment.
		/// </summary>
		public MantisItemComment Comment
		{
			get { return _comment; }
			set { _comment = value; }
		}

		/// <summary>
		/// Item.
		/// </summary>
		public int ItemID
		{
			get { return _itemID; }
			set { _itemID = value; }
		}

		/// <summary>
		/// Public or private item.
		/// </summary>
		public AccessType ItemAccessType
		{
			get { return _itemAccessType; }
			set { _itemAccessType = value; }
		}

		/// <summary>
		/// Item summary line.
		/// </summary>
		public string ItemDescription
		{
			get { return _itemDescription; }
			set { _itemDescription = value; }
		}

		/// <summary>
		/// Project.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
		}

		/// <summary>
		/// Project name.
		/// </summary>
		public string ProjectName
		{
			get { return _projectName; }
			set { _projectName = value; }
		}

		/// <summary>
		/// Assignee.
		/// </summary>
		public int AssigneeID
		{
			get { return _assigneeID; }
			set { _assigneeID = value; }
		}

		/// <summary>
		/// Assignee login.
		/// </summary>
		public string AssigneeLogin
		{
			get { return _assigneeLogin; }
			set { _assigneeLogin = value; }
		}

		/// <summary>
		/// Reporter.
		/// </summary>
		public int ReporterID
		{
			get { return _reporterID; }
			set { _reporterID = value; }
		}

		/// <summary>
		/// Reporter login.
		/// </summary>
		public string ReporterLogin
		{
			get { return _reporterLogin; }
			set { _reporterLogin = value; }
		}
	}
}
