using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item with the labels of its values, as queries return it.
	/// </summary>
	[Serializable]
	public class MantisItemExpanded
	{
		private int _id;
		private int _projectID;
		private string _project;
		private int _typeID;
		private string _type;
		private int _statusID;
		private string _status;
		private int _priorityID;
		private string _priority;
		private int _platformID;
		private string _platform;
		private int _categoryID;
		private string _category;
		private int _milestoneID;
		private string _milestone;
		private DateTime _milestoneDate = MantisDate.EmptyDate();
		private int _assigneeID;
		private string _assignee;
		private int _resolverID;
		private string _resolver;
		private int _reporterID;
		private string _reporter;
		private AccessType _itemAccessType;
		private string _description;
		private string _details;
		private bool _html;
		private string _version;
		private string _custom1;
		private string _custom2;
		private DateTime _dueDate = MantisDate.EmptyDate();
		private DateTime _created = MantisDate.EmptyDate();
		private int _lastModifiedUID;
		private string _lastModifiedUser;
		private DateTime _lastModified = MantisDate.EmptyDate();
		private int _lastCommentedUID;
		private string _lastCommentedUser;
		private DateTime _lastCommented = MantisDate.EmptyDate();
		private int _timeEstimateValue;
		private int _timeEstimateUnitID;
		private string _timeEstimateUnitLabel;
		private int _timeEstimateTotalMinutes;
		private string _tags;

		/// <summary>
		/// Creates an empty MantisItemExpanded (XML serialization needs it).
		/// </summary>
		public MantisItemExpanded()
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
		public string Project
		{
			get { return _project; }
			set { _project = value; }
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
		/// Type label.
		/// </summary>
		public string Type
		{
			get { return _type; }
			set { _type = value; }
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
		/// Status label.
		/// </summary>
		public string Status
		{
			get { return _status; }
			set { _status = value; }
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
		/// Priority label.
		/// </summary>
		public string Priority
		{
			get { return _priority; }
			set { _priority = value; }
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
		/// Platform label.
		/// </summary>
		public string Platform
		{
			get { return _platform; }
			set { _platform = value; }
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
		/// Category label.
		/// </summary>
		public string Category
		{
			get { return _category; }
			set { _category = value; }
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
		/// Milestone name.
		/// </summary>
		public string Milestone
		{
			get { return _milestone; }
			set { _milestone = value; }
		}

		/// <summary>
		/// Milestone goal date.
		/// </summary>
		public DateTime MilestoneDate
		{
			get { return _milestoneDate; }
			set { _milestoneDate = value; }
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
		/// Assignee name.
		/// </summary>
		public string Assignee
		{
			get { return _assignee; }
			set { _assignee = value; }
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
		/// Resolver name.
		/// </summary>
		public string Resolver
		{
			get { return _resolver; }
			set { _resolver = value; }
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
		/// Reporter name.
		/// </summary>
		public string Reporter
		{
			get { return _reporter; }
			set { _reporter = value; }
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
		/// Created.
		/// </summary>
		public DateTime Created
		{
			get { return _created; }
			set { _created = value; }
		}

		/// <summary>
		/// Last changed by.
		/// </summary>
		public int LastModifiedUID
		{
			get { return _lastModifiedUID; }
			set { _lastModifiedUID = value; }
		}

		/// <summary>
		/// Last changed by (name).
		/// </summary>
		public string LastModifiedUser
		{
			get { return _lastModifiedUser; }
			set { _lastModifiedUser = value; }
		}

		/// <summary>
		/// Last change.
		/// </summary>
		public DateTime LastModified
		{
			get { return _lastModified; }
			set { _lastModified = value; }
		}

		/// <summary>
		/// Last commented by.
		/// </summary>
		public int LastCommentedUID
		{
			get { return _lastCommentedUID; }
			set { _lastCommentedUID = value; }
		}

		/// <summary>
		/// Last commented by (name).
		/// </summary>
		public string LastCommentedUser
		{
			get { return _lastCommentedUser; }
			set { _lastCommentedUser = value; }
		}

		/// <summary>
		/// Last comment.
		/// </summary>
		public DateTime LastCommented
		{
			get { return _lastCommented; }
			set { _lastCommented = value; }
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
		/// Label of the unit.
		/// </summary>
		public string TimeEstimateUnitLabel
		{
			get { return _timeEstimateUnitLabel; }
			set { _timeEstimateUnitLabel = value; }
		}

		/// <summary>
		/// Estimate in minutes.
		/// </summary>
		public int TimeEstimateTotalMinutes
		{
			get { return _timeEstimateTotalMinutes; }
			set { _timeEstimateTotalMinutes = value; }
		}

		/// <summary>
		/// Tags.
		/// </summary>
		public string Tags
		{
			get { return _tags; }
			set { _tags = value; }
		}
	}
}
