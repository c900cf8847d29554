using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// The filter of an item query.
	/// </summary>
	[Serializable]
	public class MantisItemQueryFilter
	{
		private int _projectLevelFilterID;
		private string _keywords;
		private bool _allInclusiveKeywords;
		private bool _caseSensitiveKeywords;
		private int _keywordAreas;
		private int _dateItemAreas;
		private DateTime _dateFrom = MantisDate.EmptyDate();
		private DateTime _dateTo = MantisDate.EmptyDate();
		private int _rowLimit;
		private string _version;
		private string _customLabel1;
		private string _customLabel2;
		private AccessType _itemAccessType = (AccessType)(-1);
		private int _timeEstimateMinFrom = -1;
		private int _timeEstimateMinTo = -1;
		private string[] _anyTags;
		private string[] _allTags;
		private bool _searchItemsWithNoTags;
		private MantisItemQuerySort[] _sorts;
		private int[] _projects;
		private string[] _projectStrings;
		private int[] _types;
		private string[] _typeStrings;
		private int[] _statuses;
		private string[] _statusStrings;
		private int[] _priorities;
		private string[] _priorityStrings;
		private int[] _platforms;
		private string[] _platformStrings;
		private int[] _categories;
		private string[] _categoryStrings;
		private int[] _milestones;
		private string[] _milestoneStrings;
		private int[] _assignees;
		private string[] _assigneeStrings;
		private int[] _resolvers;
		private string[] _resolverStrings;
		private int[] _reporters;
		private string[] _reporterStrings;

		/// <summary>
		/// Creates an empty MantisItemQueryFilter (XML serialization needs it).
		/// </summary>
		public MantisItemQueryFilter()
		{
		}

		/// <summary>
		/// Project the query belongs to (0: all).
		/// </summary>
		public int ProjectLevelFilterID
		{
			get { return _projectLevelFilterID; }
			set { _projectLevelFilterID = value; }
		}

		/// <summary>
		/// Keyword expression (see MantisKeywordParser).
		/// </summary>
		public string Keywords
		{
			get { return _keywords; }
			set { _keywords = value; }
		}

		/// <summary>
		/// Whether every keyword must match.
		/// </summary>
		public bool AllInclusiveKeywords
		{
			get { return _allInclusiveKeywords; }
			set { _allInclusiveKeywords = value; }
		}

		/// <summary>
		/// Whether keywords match case.
		/// </summary>
		public bool CaseSensitiveKeywords
		{
			get { return _caseSensitiveKeywords; }
			set { _caseSensitiveKeywords = value; }
		}

		/// <summary>
		/// Where keywords are searched (bit flags).
		/// </summary>
		public int KeywordAreas
		{
			get { return _keywordAreas; }
			set { _keywordAreas = value; }
		}

		/// <summary>
		/// Which dates DateFrom/DateTo filter (bit flags).
		/// </summary>
		public int DateItemAreas
		{
			get { return _dateItemAreas; }
			set { _dateItemAreas = value; }
		}

		/// <summary>
		/// Earliest date.
		/// </summary>
		public DateTime DateFrom
		{
			get { return _dateFrom; }
			set { _dateFrom = value; }
		}

		/// <summary>
		/// Latest date.
		/// </summary>
		public DateTime DateTo
		{
			get { return _dateTo; }
			set { _dateTo = value; }
		}

		/// <summary>
		/// Most rows returned (0: no limit).
		/// </summary>
		public int RowLimit
		{
			get { return _rowLimit; }
			set { _rowLimit = value; }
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
		public string CustomLabel1
		{
			get { return _customLabel1; }
			set { _customLabel1 = value; }
		}

		/// <summary>
		/// Second custom field.
		/// </summary>
		public string CustomLabel2
		{
			get { return _customLabel2; }
			set { _customLabel2 = value; }
		}

		/// <summary>
		/// Public or private; -1 (the default) for any.
		/// </summary>
		public AccessType ItemAccessType
		{
			get { return _itemAccessType; }
			set { _itemAccessType = value; }
		}

		/// <summary>
		/// Least estimate in minutes; -1 (the default) for no limit.
		/// </summary>
		public int TimeEstimateMinFrom
		{
			get { return _timeEstimateMinFrom; }
			set { _timeEstimateMinFrom = value; }
		}

		/// <summary>
		/// Most estimate in minutes; -1 (the default) for no limit.
		/// </summary>
		public int TimeEstimateMinTo
		{
			get { return _timeEstimateMinTo; }
			set { _timeEstimateMinTo = value; }
		}

		/// <summary>
		/// Items having any of these tags.
		/// </summary>
		public string[] AnyTags
		{
			get { return _anyTags; }
			set { _anyTags = value; }
		}

		/// <summary>
		/// Items having all of these tags.
		/// </summary>
		public string[] AllTags
		{
			get { return _allTags; }
			set { _allTags = value; }
		}

		/// <summary>
		/// Items having no tags.
		/// </summary>
		public bool SearchItemsWithNoTags
		{
			get { return _searchItemsWithNoTags; }
			set { _searchItemsWithNoTags = value; }
		}

		/// <summary>
		/// Sort columns.
		/// </summary>
		public MantisItemQuerySort[] Sorts
		{
			get { return _sorts; }
			set { _sorts = value; }
		}

		/// <summary>
		/// Project IDs.
		/// </summary>
		public int[] Projects
		{
			get { return _projects; }
			set { _projects = value; }
		}

		/// <summary>
		/// Project names.
		/// </summary>
		public string[] ProjectStrings
		{
			get { return _projectStrings; }
			set { _projectStrings = value; }
		}

		/// <summary>
		/// Type IDs.
		/// </summary>
		public int[] Types
		{
			get { return _types; }
			set { _types = value; }
		}

		/// <summary>
		/// Type labels.
		/// </summary>
		public string[] TypeStrings
		{
			get { return _typeStrings; }
			set { _typeStrings = value; }
		}

		/// <summary>
		/// Status IDs.
		/// </summary>
		public int[] Statuses
		{
			get { return _statuses; }
			set { _statuses = value; }
		}

		/// <summary>
		/// Status labels.
		/// </summary>
		public string[] StatusStrings
		{
			get { return _statusStrings; }
			set { _statusStrings = value; }
		}

		/// <summary>
		/// Priority IDs.
		/// </summary>
		public int[] Priorities
		{
			get { return _priorities; }
			set { _priorities = value; }
		}

		/// <summary>
		/// Priority labels.
		/// </summary>
		public string[] PriorityStrings
		{
			get { return _priorityStrings; }
			set { _priorityStrings = value; }
		}

		/// <summary>
		/// Platform IDs.
		/// </summary>
		public int[] Platforms
		{
			get { return _platforms; }
			set { _platforms = value; }
		}

		/// <summary>
		/// Platform labels.
		/// </summary>
		public string[] PlatformStrings
		{
			get { return _platformStrings; }
			set { _platformStrings = value; }
		}

		/// <summary>
		/// Category IDs.
		/// </summary>
		public int[] Categories
		{
			get { return _categories; }
			set { _categories = value; }
		}

		/// <summary>
		/// Category labels.
		/// </summary>
		public string[] CategoryStrings
		{
			get { return _categoryStrings; }
			set { _categoryStrings = value; }
		}

		/// <summary>
		/// Milestone IDs.
		/// </summary>
		public int[] Milestones
		{
			get { return _milestones; }
			set { _milestones = value; }
		}

		/// <summary>
		/// Milestone names.
		/// </summary>
		public string[] MilestoneStrings
		{
			get { return _milestoneStrings; }
			set { _milestoneStrings = value; }
		}

		/// <summary>
		/// Assignee IDs.
		/// </summary>
		public int[] Assignees
		{
			get { return _assignees; }
			set { _assignees = value; }
		}

		/// <summary>
		/// Assignee names.
		/// </summary>
		public string[] AssigneeStrings
		{
			get { return _assigneeStrings; }
			set { _assigneeStrings = value; }
		}

		/// <summary>
		/// Resolver IDs.
		/// </summary>
		public int[] Resolvers
		{
			get { return _resolvers; }
			set { _resolvers = value; }
		}

		/// <summary>
		/// Resolver names.
		/// </summary>
		public string[] ResolverStrings
		{
			get { return _resolverStrings; }
			set { _resolverStrings = value; }
		}

		/// <summary>
		/// Reporter IDs.
		/// </summary>
		public int[] Reporters
		{
			get { return _reporters; }
			set { _reporters = value; }
		}

		/// <summary>
		/// Reporter names.
		/// </summary>
		public string[] ReporterStrings
		{
			get { return _reporterStrings; }
			set { _reporterStrings = value; }
		}
	}
}
