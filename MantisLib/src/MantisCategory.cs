using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item category of a project, with its default assignee (developer) and resolver.
	/// </summary>
	[Serializable]
	public class MantisCategory
	{
		private int _id;
		private int _projectID;
		private string _label;
		private int _developerID;
		private string _developerName;
		private int _resolverID;
		private string _resolverName;
		private string _projectName;

		/// <summary>
		/// Creates an empty MantisCategory (XML serialization needs it).
		/// </summary>
		public MantisCategory()
		{
		}

		/// <summary>
		/// Creates a category of no project with only an ID and a label (e.g. the "(None)" entry of a list).
		/// </summary>
		public MantisCategory(int id, string label) : this(id, 0, label, 0, null, 0, null, null)
		{
		}

		/// <summary>
		/// Creates a MantisCategory from the given values.
		/// </summary>
		public MantisCategory(int id, int projectID, string label, int developerID, string developerName, int resolverID, string resolverName, string projectName)
		{
			_id = id;
			_projectID = projectID;
			_label = label;
			_developerID = developerID;
			_developerName = developerName;
			_resolverID = resolverID;
			_resolverName = resolverName;
			_projectName = projectName;
		}

		/// <summary>
		/// Category ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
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
		/// Category label.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Default assignee.
		/// </summary>
		public int DeveloperID
		{
			get { return _developerID; }
			set { _developerID = value; }
		}

		/// <summary>
		/// Default assignee name.
		/// </summary>
		public string DeveloperName
		{
			get { return _developerName; }
			set { _developerName = value; }
		}

		/// <summary>
		/// Default resolver.
		/// </summary>
		public int ResolverID
		{
			get { return _resolverID; }
			set { _resolverID = value; }
		}

		/// <summary>
		/// Default resolver name.
		/// </summary>
		public string ResolverName
		{
			get { return _resolverName; }
			set { _resolverName = value; }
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
		/// Category label, HTML-encoded for writing into a page.
		/// </summary>
		public string LabelHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Label ?? string.Empty); }
		}
	}
}
