using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Item counts of one milestone by status.
	/// </summary>
	[Serializable]
	public class MilestoneSummary
	{
		private int _milestoneID;
		private string _name;
		private DateTime _goalDate;
		private List<SummaryItem> _summaryRows = new List<SummaryItem>();

		/// <summary>
		/// Creates an empty MilestoneSummary (XML serialization needs it).
		/// </summary>
		public MilestoneSummary()
		{
		}

		/// <summary>
		/// Creates a MilestoneSummary from the given values.
		/// </summary>
		public MilestoneSummary(int milestoneID, string name, DateTime goalDate)
		{
			_milestoneID = milestoneID;
			_name = name;
			_goalDate = goalDate;
		}

		/// <summary>
		/// Milestone.
		/// </summary>
		public int MilestoneID
		{
			get { return _milestoneID; }
			set { _milestoneID = value; }
		}

		/// <summary>
		/// Milestone name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Goal date.
		/// </summary>
		public DateTime GoalDate
		{
			get { return _goalDate; }
			set { _goalDate = value; }
		}

		/// <summary>
		/// Rows.
		/// </summary>
		public List<SummaryItem> SummaryRows
		{
			get { return _summaryRows; }
			set { _summaryRows = value; }
		}
	}
}
