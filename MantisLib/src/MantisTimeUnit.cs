using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A unit for time estimates and time log entries.
	/// </summary>
	[Serializable]
	public class MantisTimeUnit : IComparable
	{
		private int _id;
		private string _label;
		private int _minutes;
		private DbStatus _status;

		/// <summary>
		/// Creates an empty MantisTimeUnit (XML serialization needs it).
		/// </summary>
		public MantisTimeUnit()
		{
		}

		/// <summary>
		/// Creates a MantisTimeUnit from the given values.
		/// </summary>
		public MantisTimeUnit(int id, string label, int minutes, DbStatus status)
		{
			_id = id;
			_label = label;
			_minutes = minutes;
			_status = status;
		}

		/// <summary>
		/// Unit ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Unit label.
		/// </summary>
		public string Label
		{
			get { return _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Minutes in one unit.
		/// </summary>
		public int Minutes
		{
			get { return _minutes; }
			set { _minutes = value; }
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
		/// Orders by length in minutes (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisTimeUnit other = obj as MantisTimeUnit;
			if (other == null)
				return 1;
			return Minutes.CompareTo(other.Minutes);
		}
	}
}
