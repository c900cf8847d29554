using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One row of a milestone summary: items of one status.
	/// </summary>
	[Serializable]
	public class SummaryItem
	{
		private int _id;
		private string _label;
		private int _count;
		private double _hours;

		/// <summary>
		/// Creates an empty SummaryItem (XML serialization needs it).
		/// </summary>
		public SummaryItem()
		{
		}

		/// <summary>
		/// Creates a SummaryItem from the given values.
		/// </summary>
		public SummaryItem(int id, string label, int count, double hours)
		{
			_id = id;
			_label = label;
			_count = count;
			_hours = hours;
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
		/// Number of items.
		/// </summary>
		public int Count
		{
			get { return _count; }
			set { _count = value; }
		}

		/// <summary>
		/// Estimated hours.
		/// </summary>
		public double Hours
		{
			get { return _hours; }
			set { _hours = value; }
		}
	}
}
