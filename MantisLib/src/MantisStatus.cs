using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item status.
	/// </summary>
	[Serializable]
	public class MantisStatus : IComparable
	{
		private int _id;
		private string _label;
		private DbStatus _status;
		private ItemStatusType _statusMeaning;

		/// <summary>
		/// Creates an empty MantisStatus (XML serialization needs it).
		/// </summary>
		public MantisStatus()
		{
		}

		/// <summary>
		/// Creates a MantisStatus from the given values.
		/// </summary>
		public MantisStatus(int id, string label, DbStatus status, ItemStatusType statusMeaning)
		{
			_id = id;
			_label = label;
			_status = status;
			_statusMeaning = statusMeaning;
		}

		/// <summary>
		/// Status ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Status label.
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
		/// Whether the status means open, resolved or completed.
		/// </summary>
		public ItemStatusType StatusMeaning
		{
			get { return _statusMeaning; }
			set { _statusMeaning = value; }
		}

		/// <summary>
		/// Status label, HTML-encoded for writing into a page.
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
			MantisStatus other = obj as MantisStatus;
			if (other == null)
				return 1;
			return ID.CompareTo(other.ID);
		}
	}
}
