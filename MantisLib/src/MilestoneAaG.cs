using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// At-a-glance figures of one milestone.
	/// </summary>
	[Serializable]
	public class MilestoneAaG
	{
		private int _projectID;
		private int _milestoneID;
		private string _name;
		private int _totalItems;
		private int _openItems;
		private double _estimatedHours;
		private int _count1;
		private int _count2;
		private int _count3;
		private int _count4;
		private int _count5;
		private int _count6;

		/// <summary>
		/// Creates an empty MilestoneAaG (XML serialization needs it).
		/// </summary>
		public MilestoneAaG()
		{
		}

		/// <summary>
		/// Creates a MilestoneAaG from the given values.
		/// </summary>
		public MilestoneAaG(int projectID, int milestoneID, string name, int totalItems, int openItems, double estimatedHours, int count1, int count2, int count3, int count4, int count5, int count6)
		{
			_projectID = projectID;
			_milestoneID = milestoneID;
			_name = name;
			_totalItems = totalItems;
			_openItems = openItems;
			_estimatedHours = estimatedHours;
			_count1 = count1;
			_count2 = count2;
			_count3 = count3;
			_count4 = count4;
			_count5 = count5;
			_count6 = count6;
		}

		/// <summary>
		/// Project.
		/// </summary>
		public int ProjectID
		{
			get { return _projectID; }
			set { _projectID = value; }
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
		/// Items.
		/// </summary>
		public int TotalItems
		{
			get { return _totalItems; }
			set { _totalItems = value; }
		}

		/// <summary>
		/// Open items.
		/// </summary>
		public int OpenItems
		{
			get { return _openItems; }
			set { _openItems = value; }
		}

		/// <summary>
		/// Estimated hours.
		/// </summary>
		public double EstimatedHours
		{
			get { return _estimatedHours; }
			set { _estimatedHours = value; }
		}

		/// <summary>
		/// Figure 1 (column 6).
		/// </summary>
		public int Count1
		{
			get { return _count1; }
			set { _count1 = value; }
		}

		/// <summary>
		/// Figure 2 (column 7).
		/// </summary>
		public int Count2
		{
			get { return _count2; }
			set { _count2 = value; }
		}

		/// <summary>
		/// Figure 3 (column 8).
		/// </summary>
		public int Count3
		{
			get { return _count3; }
			set { _count3 = value; }
		}

		/// <summary>
		/// Figure 4 (column 9).
		/// </summary>
		public int Count4
		{
			get { return _count4; }
			set { _count4 = value; }
		}

		/// <summary>
		/// Figure 5 (column 10).
		/// </summary>
		public int Count5
		{
			get { return _count5; }
			set { _count5 = value; }
		}

		/// <summary>
		/// Figure 6 (column 11).
		/// </summary>
		public int Count6
		{
			get { return _count6; }
			set { _count6 = value; }
		}
	}
}
