using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item type (bug, feature, ...).
	/// </summary>
	[Serializable]
	public class MantisItemType : IComparable
	{
		/// <summary>
		/// ID of the item type a new item gets when none is chosen.
		/// </summary>
		public const int Bug = 1;

		private int _id;
		private string _label;
		private DbStatus _status;

		/// <summary>
		/// Creates an empty MantisItemType (XML serialization needs it).
		/// </summary>
		public MantisItemType()
		{
		}

		/// <summary>
		/// Creates a MantisItemType from the given values.
		/// </summary>
		public MantisItemType(int id, string label, DbStatus status)
		{
			_id = id;
			_label = label;
			_status = status;
		}

		/// <summary>
		/// Type ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Type label.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Whether it is offered.
		/// </summary>
		public DbStatus Status
		{
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// Type label, HTML-encoded for writing into a page.
		/// </summary>
		public string LabelHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Label ?? string.Empty); }
		}

		/// <summary>
		/// Orders by label, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisItemType other = obj as MantisItemType;
			if (other == null)
				return 1;
			return string.Compare(Label, other.Label, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
