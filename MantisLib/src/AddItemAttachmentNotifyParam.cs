using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// What an event notification needs after an attachment was added: who, the file and the item it belongs to.
	/// </summary>
	[Serializable]
	public class AddItemAttachmentNotifyParam
	{
		private int _uid;
		private string _userLogin;
		private string _hostName;
		private string _hostAddress;
		private int _itemID;
		private string _itemDescription;
		private int _projectID;
		private string _projectName;
		private string _fileName;
		private int _assigneeID;
		private string _assigneeLogin;
		private string _reporterLogin;
		private AccessType _itemAccessType;
		private int _reporterID;

		/// <summary>
		/// Creates an empty AddItemAttachmentNotifyParam (XML serialization needs it).
		/// </summary>
		public AddItemAttachmentNotifyParam()
		{
		}

		/// <summary>
		/// Creates a AddItemAttachmentNotifyParam from the given values.
		/// </summary>
		public AddItemAttachmentNotifyParam(int uid, string userLogin, string hostName, string hostAddress, int itemID, string itemDescription, int projectID, string projectName, string fileName, int assigneeID, string assigneeLogin, string reporterLogin, AccessType itemAccessType, int reporterID)
		{
			_uid = uid;
			_userLogin = userLogin;
			_hostName = hostName;
			_hostAddress = hostAddress;
			_itemID = itemID;
			_itemDescription = itemDescription;
			_projectID = projectID;
			_projectName = projectName;
			_fileName = fileName;
			_assigneeID = assigneeID;
			_assigneeLogin = assigneeLogin;
			_reporterLogin = reporterLogin;
			_itemAccessType = itemAccessType;
			_reporterID = reporterID;
		}

		/// <summary>
		/// User who attached.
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
		/// Item.
		/// </summary>
		public int ItemID
		{
			get { return _itemID; }
			set { _itemID = value; }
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
		/// Attached file name.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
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
		/// Reporter login.
		/// </summary>
		public string ReporterLogin
		{
			get { return _reporterLogin; }
			set { _reporterLogin = value; }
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
		/// Reporter.
		/// </summary>
		public int ReporterID
		{
			get { return _reporterID; }
			set { _reporterID = value; }
		}
	}
}
