using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item priority.
	/// </summary>
	[Serializable]
	public class MantisPriority : IComparable
	{
		private int _id;
		private string _label;
		private DbStatus _status;

		/// <summary>
		/// Creates an empty MantisPriority (XML serialization needs it).
		/// </summary>
		public MantisPriority()
		{
		}

		/// <summary>
		/// Creates a MantisPriority from the given values.
		/// </summary>
		public MantisPriority(int id, string label, DbStatus status)
		{
			_id = id;
			_label = label;
			_status = status;
		}

		/// <summary>
		/// Priority ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Priority label.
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
		/// Priority label, HTML-encoded for writing into a page.
		/// </summary>
		public string LabelHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Label ?? string.Empty); }
		}

		/// <summary>
		/// Orders by ID, the order the values were defined in (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisPriority other = obj as MantisPriority;
			if (other == null)
				return 1;
			return ID.CompareTo(other.ID);
		}
	}
}
