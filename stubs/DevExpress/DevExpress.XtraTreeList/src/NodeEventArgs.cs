// Stands in for DevExpress.XtraTreeList.NodeEventArgs and NodeEventHandler (not served): events about one node.
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	/// <summary>Handles an event about one node, such as AfterFocusNode or AfterCheckNode.</summary>
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	/// <summary>
	/// Data of an event about one node.
	/// </summary>
	public class NodeEventArgs : EventArgs
	{
		private readonly TreeListNode _node;

		/// <summary>Creates the event data for the given node.</summary>
		public NodeEventArgs(TreeListNode node)
		{
			_node = node;
		}

		/// <summary>The node the event is about (null when focus left every node).</summary>
		public TreeListNode Node
		{
			get { return _node; }
		}
	}
}
