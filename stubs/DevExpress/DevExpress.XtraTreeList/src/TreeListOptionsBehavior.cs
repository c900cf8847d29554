// Stands in for DevExpress.XtraTreeList.TreeListOptionsBehavior (not served): behaviour options of the tree list.
using System;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Behaviour options of a TreeList.
	/// </summary>
	public class TreeListOptionsBehavior : TreeListOptions
	{
		private bool _bResizeNodes = true;

		internal TreeListOptionsBehavior(Action onChanged) : base(onChanged)
		{
		}

		/// <summary>
		/// Whether the user can change the row height by dragging a row's lower edge in the node
		/// indicator (so it needs OptionsView.ShowIndicator).
		/// </summary>
		public bool ResizeNodes
		{
			get { return _bResizeNodes; }
			set { Set(ref _bResizeNodes, value); }
		}
	}
}
