// Stands in for DevExpress.XtraTreeList.TreeListOptionsSelection (not served): selection options of the tree list.
using System;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Selection options of a TreeList.
	/// </summary>
	public class TreeListOptionsSelection : TreeListOptions
	{
		private bool _bEnableAppearanceFocusedCell = true;
		private bool _bMultiSelect = false;

		internal TreeListOptionsSelection(Action onChanged) : base(onChanged)
		{
		}

		/// <summary>
		/// Whether the focused cell is painted apart from the rest of the focused row (window colours
		/// inside the highlighted row); when false the whole row is highlighted alike.
		/// </summary>
		public bool EnableAppearanceFocusedCell
		{
			get { return _bEnableAppearanceFocusedCell; }
			set { Set(ref _bEnableAppearanceFocusedCell, value); }
		}

		/// <summary>Whether Ctrl+click and Shift+click select several nodes.</summary>
		public bool MultiSelect
		{
			get { return _bMultiSelect; }
			set { Set(ref _bMultiSelect, value); }
		}
	}
}
