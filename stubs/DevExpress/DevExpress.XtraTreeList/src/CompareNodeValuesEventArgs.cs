// Stands in for DevExpress.XtraTreeList.CompareNodeValuesEventArgs and CompareNodeValuesEventHandler (not served):
// lets the owner decide the order of two nodes while the tree sorts by a column.
using System;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	/// <summary>Handles the CompareNodeValues event.</summary>
	public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

	/// <summary>
	/// Data of the CompareNodeValues event. Result comes in holding the default comparison of the two
	/// values (ascending sense); a handler may replace it. Negative puts Node1 first, positive Node2.
	/// </summary>
	public class CompareNodeValuesEventArgs : EventArgs
	{
		private readonly TreeListColumn _column;
		private readonly TreeListNode _node1;
		private readonly TreeListNode _node2;
		private readonly object _nodeValue1;
		private readonly object _nodeValue2;
		private int _nResult;

		/// <summary>Creates the event data for two nodes of the same parent.</summary>
		public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object value1, object value2, TreeListColumn column, int nResult)
		{
			_node1 = node1;
			_node2 = node2;
			_nodeValue1 = value1;
			_nodeValue2 = value2;
			_column = column;
			_nResult = nResult;
		}

		/// <summary>The column being sorted by.</summary>
		public TreeListColumn Column { get { return _column; } }

		/// <summary>The first node.</summary>
		public TreeListNode Node1 { get { return _node1; } }

		/// <summary>The second node.</summary>
		public TreeListNode Node2 { get { return _node2; } }

		/// <summary>The first node's value in Column.</summary>
		public object NodeValue1 { get { return _nodeValue1; } }

		/// <summary>The second node's value in Column.</summary>
		public object NodeValue2 { get { return _nodeValue2; } }

		/// <summary>The comparison result in ascending sense; the tree reverses it for a descending sort.</summary>
		public int Result
		{
			get { return _nResult; }
			set { _nResult = value; }
		}
	}
}
