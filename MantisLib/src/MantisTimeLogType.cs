using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A kind of time log entry.
	/// </summary>
	[Serializable]
	public class MantisTimeLogType : IComparable
	{
		private int _id;
		private string _label;
		private bool _isDefault;
		private DbStatus _status;

		/// <summary>
		/// Creates an empty MantisTimeLogType (XML serialization needs it).
		/// </summary>
		public MantisTimeLogType()
		{
		}

		/// <summary>
		/// Creates a MantisTimeLogType from the given values.
		/// </summary>
		public MantisTimeLogType(int id, string label, bool isDefault, DbStatus status)
		{
			_id = id;
			_label = label;
			_isDefault = isDefault;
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
		/// Whether this is the default type.
		/// </summary>
		public bool IsDefault
		{
			get { return _isDefault; }
			set { _isDefault = value; }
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
		/// Orders by label, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisTimeLogType other = obj as MantisTimeLogType;
			if (other == null)
				return 1;
			return string.Compare(Label, other.Label, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
