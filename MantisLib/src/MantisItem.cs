using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item as added or changed.
	/// </summary>
	[Serializable]
	public class MantisItem
	{
		private int _id;
		private int _msgID;
		private int _projectID;
		private int _typeID;
		private int _statusID;
		private int _priorityID;
		private int _platformID;
		private int _categoryID;
		private int _milestoneID;
		private int _assigneeID;
		private int _resolverID;
		private int _reporterID;
		private AccessType _itemAccessType;
		private string _description;
		private string _details;
		private bool _html;
		private string _version;
		private string _custom1;
		private string _custom2;
		private DateTime _dueDate = MantisDate.EmptyDate();
		private DateTime _lastModified = MantisDate.EmptyDate();
		private int _timeEstimateValue;
		private int _timeEstimateUnitID;
		private string _tags;
		private MantisItemComment _changeComment;
		private MantisItemTimeLogEntryFullDetailColl _addedTimeLogEntries;
		private MantisItemTimeLogEntryFullDetailColl _modifiedTimeLogEntries;
		private MantisItemTimeLogEntryFullDetailColl _deletedTimeLogEntries;

		/// <summary>
		/// Creates an empty MantisItem (XML serialization needs it).
		/// </summary>
		public MantisItem()
		{
		}

		/// <summary>
		/// Item ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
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
		/// Project.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
		}

		/// <summary>
		/// Type.
		/// </summary>
		public int TypeID
		{
			get { return _typeID; }
			set { _typeID = value; }
		}

		/// <summary>
		/// Status.
		/// </summary>
		public int StatusID
		{
			get { return _statusID; }
			set { _statusID = value; }
		}

		/// <summary>
		/// Priority.
		/// </summary>
		public int PriorityID
		{
			get { return _priorityID; }
			set { _priorityID = value; }
		}

		/// <summary>
		/// Platform.
		/// </summary>
		public int PlatformID
		{
			get { return _platformID; }
			set { _platformID = value; }
		}

		/// <summary>
		/// Category.
		/// </summary>
		public int CategoryID
		{
			get { return _categoryID; }
			set { _categoryID = value; }
		}

		/// <summary>
		/// Milestone.
		/// </summary>
		public int MilestoneID
		{
			get { return _milestoneID; }
			set { _milestoneID = value; }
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
		/// Resolver.
		/// </summary>
		public int ResolverID
		{
			get { return _resolverID; }
			set { _resolverID = value; }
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
		/// Public or private.
		/// </summary>
		public AccessType ItemAccessType
		{
			get { return _itemAccessType; }
			set { _itemAccessType = value; }
		}

		/// <summary>
		/// Summary line.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Details text.
		/// </summary>
		public string Details
		{
			get { return _details; }
			set { _details = value; }
		}

		/// <summary>
		/// Whether Details is HTML.
		/// </summary>
		public bool Html
		{
			get { return _html; }
			set { _html = value; }
		}

		/// <summary>
		/// Version.
		/// </summary>
		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		/// <summary>
		/// First custom field.
		/// </summary>
		public string Custom1
		{
			get { return _custom1; }
			set { _custom1 = value; }
		}

		/// <summary>
		/// Second custom field.
		/// </summary>
		public string Custom2
		{
			get { return _custom2; }
			set { _custom2 = value; }
		}

		/// <summary>
		/// Due date.
		/// </summary>
		public DateTime DueDate
		{
			get { return _dueDate; }
			set { _dueDate = value; }
		}

		/// <summary>
		/// Last change, used to detect concurrent changes.
		/// </summary>
		public DateTime LastModified
		{
			get { return _lastModified; }
			set { _lastModified = value; }
		}

		/// <summary>
		/// Estimate in units.
		/// </summary>
		public int TimeEstimateValue
		{
			get { return _timeEstimateValue; }
			set { _timeEstimateValue = value; }
		}

		/// <summary>
		/// Unit of the estimate.
		/// </summary>
		public int TimeEstimateUnitID
		{
			get { return _timeEstimateUnitID; }
			set { _timeEstimateUnitID = value; }
		}

		/// <summary>
		/// Tags as entered.
		/// </summary>
		public string Tags
		{
			get { return _tags; }
			set { _tags = value; }
		}

		/// <summary>
		/// Comment added with a change.
		/// </summary>
		public MantisItemComment ChangeComment
		{
			get { return _changeComment; }
			set { _changeComment = value; }
		}

		/// <summary>
		/// Time log entries to add.
		/// </summary>
		public MantisItemTimeLogEntryFullDetailColl AddedTimeLogEntries
		{
			get { return _addedTimeLogEntries; }
			set { _addedTimeLogEntries = value; }
		}

		/// <summary>
		/// Time log entries to change.
		/// </summary>
		public MantisItemTimeLogEntryFullDetailColl ModifiedTimeLogEntries
		{
			get { return _modifiedTimeLogEntries; }
			set { _modifiedTimeLogEntries = value; }
		}

		/// <summary>
		/// Time log entries to delete.
		/// </summary>
		public MantisItemTimeLogEntryFullDetailColl DeletedTimeLogEntries
		{
			get { return _deletedTimeLogEntries; }
			set { _deletedTimeLogEntries = value; }
		}
	}
}
