using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A user group, owned by a project (ProjectID) or global (0).
	/// </summary>
	[Serializable]
	public class MantisGroup : IComparable
	{
		private int _id;
		private string _name;
		private string _description;
		private int _projectID;
		private string _projectName;
		private DbStatus _status;
		private MantisUserColl _members = new MantisUserColl();

		/// <summary>
		/// Creates an empty MantisGroup (XML serialization needs it).
		/// </summary>
		public MantisGroup()
		{
		}

		/// <summary>
		/// Creates a MantisGroup from the given values.
		/// </summary>
		public MantisGroup(int id, string name, string description, int projectID, string projectName, DbStatus status)
		{
			_id = id;
			_name = name;
			_description = description;
			_projectID = projectID;
			_projectName = projectName;
			_status = status;
		}

		/// <summary>
		/// Group ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Group name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Group description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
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
		/// Owning project name.
		/// </summary>
		public string ProjectName
		{
			get { return _projectName; }
			set { _projectName = value; }
		}

		/// <summary>
		/// Whether the group is enabled.
		/// </summary>
		public DbStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// Members of the group.
		/// </summary>
		public MantisUserColl Members
		{
			get { return _members; }
			set { _members = value; }
		}

		/// <summary>
		/// Orders by name, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisGroup other = obj as MantisGroup;
			if (other == null)
				return 1;
			return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
