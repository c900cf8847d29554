// Stands in for DevExpress.XtraTreeList.CellValueChangedEventArgs and CellValueChangedEventHandler (not served):
// a cell's value was changed through its in-place editor.
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
	/// <summary>Handles the CellValueChanged event.</summary>
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	/// <summary>
	/// Data of the CellValueChanged event: the node, the column and the new value.
	/// </summary>
	public class CellValueChangedEventArgs : NodeEventArgs
	{
		private readonly TreeListColumn _column;
		private readonly object _value;

		/// <summary>Creates the event data for one cell.</summary>
		public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value)
			: base(node)
		{
			_column = column;
			_value = value;
		}

		/// <summary>The column of the changed cell.</summary>
		public TreeListColumn Column
		{
			get { return _column; }
		}

		/// <summary>The cell's new value.</summary>
		public object Value
		{
			get { return _value; }
		}
	}
}
