using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A project milestone.
	/// </summary>
	[Serializable]
	public class MantisMilestone : IComparable
	{
		private int _id;
		private string _name;
		private string _description;
		private DateTime _goalDate;
		private bool _active;
		private int _projectID;

		/// <summary>
		/// Creates an empty MantisMilestone (XML serialization needs it).
		/// </summary>
		public MantisMilestone()
		{
		}

		/// <summary>
		/// Creates an active milestone of no project with only an ID and a name and no goal date
		/// (e.g. the "(None)" entry of a list).
		/// </summary>
		public MantisMilestone(int id, string name) : this(id, name, null, MantisDate.EmptyDate(), true, 0)
		{
		}

		/// <summary>
		/// Creates a MantisMilestone from the given values.
		/// </summary>
		public MantisMilestone(int id, string name, string description, DateTime goalDate, bool active, int projectID)
		{
			_id = id;
			_name = name;
			_description = description;
			_goalDate = goalDate;
			_active = active;
			_projectID = projectID;
		}

		/// <summary>
		/// Milestone ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Milestone name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Milestone description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Goal date (MantisDate.EmptyDate() when none).
		/// </summary>
		public DateTime GoalDate
		{
			get { return _goalDate; }
			set { _goalDate = value; }
		}

		/// <summary>
		/// Whether the milestone is active.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		/// <summary>
		/// Owning project.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
		}

		/// <summary>
		/// Milestone name, HTML-encoded for writing into a page.
		/// </summary>
		public string NameHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Name ?? string.Empty); }
		}

		/// <summary>
		/// Orders by name, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisMilestone other = obj as MantisMilestone;
			if (other == null)
				return 1;
			return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
