// Stands in for DevExpress.XtraTreeList.TreeListOptionsView (not served): display options of the tree list.
using System;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Display options of a TreeList.
	/// </summary>
	public class TreeListOptionsView : TreeListOptions
	{
		private bool _bShowButtons = true;
		private bool _bShowCheckBoxes = false;
		private bool _bShowFocusedFrame = true;
		private bool _bShowHorzLines = true;
		private bool _bShowIndicator = true;
		private bool _bShowRoot = true;

		internal TreeListOptionsView(Action onChanged) : base(onChanged)
		{
		}

		/// <summary>Whether nodes with children show an expand/collapse button.</summary>
		public bool ShowButtons
		{
			get { return _bShowButtons; }
			set { Set(ref _bShowButtons, value); }
		}

		/// <summary>Whether each node shows a check box before its images.</summary>
		public bool ShowCheckBoxes
		{
			get { return _bShowCheckBoxes; }
			set { Set(ref _bShowCheckBoxes, value); }
		}

		/// <summary>Whether a focus rectangle is drawn around the focused cell or row.</summary>
		public bool ShowFocusedFrame
		{
			get { return _bShowFocusedFrame; }
			set { Set(ref _bShowFocusedFrame, value); }
		}

		/// <summary>Whether a line is drawn under each row.</summary>
		public bool ShowHorzLines
		{
			get { return _bShowHorzLines; }
			set { Set(ref _bShowHorzLines, value); }
		}

		/// <summary>Whether the node indicator column (focused-row arrow) is shown at the left.</summary>
		public bool ShowIndicator
		{
			get { return _bShowIndicator; }
			set { Set(ref _bShowIndicator, value); }
		}

		/// <summary>
		/// Whether root nodes get their own indent level (with buttons); when false root nodes start at
		/// the left edge and only child levels are indented.
		/// </summary>
		public bool ShowRoot
		{
			get { return _bShowRoot; }
			set { Set(ref _bShowRoot, value); }
		}
	}
}
