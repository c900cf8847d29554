using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A Fortress project.
	/// </summary>
	[Serializable]
	public class MantisProject : ItemFieldBase, IComparable
	{
		private string _name;
		private string _description;
		private bool _active;
		private bool _allowExternalSubmission;
		private bool _allowPublicItems;
		private MantisGroupColl _publicGroups;

		/// <summary>
		/// Creates an empty MantisProject (XML serialization needs it).
		/// </summary>
		public MantisProject()
		{
		}

		/// <summary>
		/// Creates a MantisProject from the given values.
		/// </summary>
		public MantisProject(int id, string name, string description, bool active, bool allowExternalSubmission, bool allowPublicItems)
		{
			ID = id;
			_name = name;
			_description = description;
			_active = active;
			_allowExternalSubmission = allowExternalSubmission;
			_allowPublicItems = allowPublicItems;
		}

		/// <summary>
		/// Project name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Project description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// Whether the project is active.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		/// <summary>
		/// Whether items may be submitted from outside (e-mail, public form).
		/// </summary>
		public bool AllowExternalSubmission
		{
			get { return _allowExternalSubmission; }
			set { _allowExternalSubmission = value; }
		}

		/// <summary>
		/// Whether the project may hold public items.
		/// </summary>
		public bool AllowPublicItems
		{
			get { return _allowPublicItems; }
			set { _allowPublicItems = value; }
		}

		/// <summary>
		/// Groups that see the public items.
		/// </summary>
		public MantisGroupColl PublicGroups
		{
			get { return _publicGroups; }
			set { _publicGroups = value; }
		}

		/// <summary>
		/// Project name, HTML-encoded for writing into a page.
		/// </summary>
		public string NameHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Name ?? string.Empty); }
		}

		/// <summary>
		/// Project description, HTML-encoded for writing into a page.
		/// </summary>
		public string DescriptionHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Description ?? string.Empty); }
		}

		/// <summary>
		/// Orders by name, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisProject other = obj as MantisProject;
			if (other == null)
				return 1;
			return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
