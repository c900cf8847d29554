using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item platform.
	/// </summary>
	[Serializable]
	public class MantisPlatform : IComparable
	{
		private int _id;
		private string _label;
		private DbStatus _status;

		/// <summary>
		/// Creates an empty MantisPlatform (XML serialization needs it).
		/// </summary>
		public MantisPlatform()
		{
		}

		/// <summary>
		/// Creates a MantisPlatform from the given values.
		/// </summary>
		public MantisPlatform(int id, string label, DbStatus status)
		{
			_id = id;
			_label = label;
			_status = status;
		}

		/// <summary>
		/// Platform ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Platform label.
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
		/// Platform label, HTML-encoded for writing into a page.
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
			MantisPlatform other = obj as MantisPlatform;
			if (other == null)
				return 1;
			return string.Compare(Label, other.Label, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
