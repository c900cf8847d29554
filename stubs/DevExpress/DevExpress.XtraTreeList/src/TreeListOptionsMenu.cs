// Stands in for DevExpress.XtraTreeList.TreeListOptionsMenu (not served): which context menus the tree list offers.
using System;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Context-menu options of a TreeList.
	/// </summary>
	public class TreeListOptionsMenu : TreeListOptions
	{
		private bool _bEnableColumnMenu = true;
		private bool _bEnableFooterMenu = true;

		internal TreeListOptionsMenu(Action onChanged) : base(onChanged)
		{
		}

		/// <summary>Whether a right click on a column header opens the sort menu.</summary>
		public bool EnableColumnMenu
		{
			get { return _bEnableColumnMenu; }
			set { Set(ref _bEnableColumnMenu, value); }
		}

		/// <summary>
		/// Whether a right click on the summary footer opens its menu. This stand-in draws no summary
		/// footer, so the flag is only kept for the footer that is never shown.
		/// </summary>
		public bool EnableFooterMenu
		{
			get { return _bEnableFooterMenu; }
			set { Set(ref _bEnableFooterMenu, value); }
		}
	}
}
