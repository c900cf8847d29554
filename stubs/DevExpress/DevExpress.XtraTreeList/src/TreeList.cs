// Stands in for DevExpress.XtraTreeList.TreeList (not served): a tree list control, owner-drawn on a WinForms
// Control. It draws column headers (click to sort, drag to move or resize, right-click menu), rows with indent,
// expand buttons, check boxes, select and state images and cell values, keeps a focused node and a selection,
// edits cells in place (check box for bool values, text box otherwise) and raises the tree list events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// A multi-column tree. Nodes are added with AppendNode; each holds a value per column.
	/// </summary>
	public class TreeList : Control, ISupportInitialize
	{
		#region Private data members
		private const int ColumnEdgeTolerance = 3;
		private const int MinColumnWidth = 12;

		private readonly TreeListColumnCollection _columns;
		private readonly TreeListNodes _nodes;
		private readonly TreeListMultiSelection _selection = new TreeListMultiSelection();
		private readonly TreeListOptionsBehavior _optionsBehavior;
		private readonly TreeListOptionsMenu _optionsMenu;
		private readonly TreeListOptionsSelection _optionsSelection;
		private readonly TreeListOptionsView _optionsView;
		private readonly UserLookAndFeel _lookAndFeel = new UserLookAndFeel();
		private readonly VScrollBar _vScroll = new VScrollBar();
		private BorderStyles _borderStyle = BorderStyles.Default;
		private object _selectImageList = null;
		private object _stateImageList = null;

		private TreeListViewInfo _viewInfo = null;
		private int _nInitCount = 0;
		private bool _bLayoutDirty = true;
		private bool _bNodesDirty = true;
		private List<TreeListNode> _listVisibleNodes = new List<TreeListNode>();
		private int _nTopIndex = 0;
		private int _nCustomRowHeight = 0;
		private bool _bUpdatingScrollBar = false;

		private TreeListNode _focusedNode = null;
		private TreeListColumn _focusedColumn = null;
		private TreeListNode _selectionAnchor = null;

		private Control _editor = null;
		private TreeListNode _editNode = null;
		private TreeListColumn _editColumn = null;
		private bool _bClosingEditor = false;

		// Mouse drags on the header and the indicator.
		private TreeListColumn _pressedColumn = null;
		private bool _bMovingColumn = false;
		private int _nMoveBoundary = -1;
		private TreeListColumn _resizingColumn = null;
		private TreeListColumn _resizingNextColumn = null;
		private int _nResizeStartWidth = 0;
		private int _nResizeNextStartWidth = 0;
		private int _nDragStartX = 0;
		private RowInfo _resizingRow = null;
		#endregion

		#region Events
		/// <summary>Raised after another node (or none) became the focused node.</summary>
		public event NodeEventHandler AfterFocusNode;

		/// <summary>Raised after the user changed a node's check mark (click on the check box, or Space).</summary>
		public event NodeEventHandler AfterCheckNode;

		/// <summary>Raised after an in-place editor was shown on a cell.</summary>
		public event EventHandler ShownEditor;

		/// <summary>Raised after an in-place editor stored a new value in a cell.</summary>
		public event CellValueChangedEventHandler CellValueChanged;

		/// <summary>Raised for each pair of sibling nodes compared while the tree sorts by a column.</summary>
		public event CompareNodeValuesEventHandler CompareNodeValues;
		#endregion

		/// <summary>Creates an empty tree list with no columns.</summary>
		public TreeList()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;

			_columns = new TreeListColumnCollection(this);
			_nodes = new TreeListNodes(this, null);
			_optionsBehavior = new TreeListOptionsBehavior(LayoutChanged);
			_optionsMenu = new TreeListOptionsMenu(LayoutChanged);
			_optionsSelection = new TreeListOptionsSelection(OnSelectionOptionsChanged);
			_optionsView = new TreeListOptionsView(LayoutChanged);
			_lookAndFeel.StyleChanged += delegate(object sender, EventArgs e) { LayoutChanged(); };

			_vScroll.Visible = false;
			_vScroll.TabStop = false;
			_vScroll.ValueChanged += delegate(object sender, EventArgs e)
			{
				if (!_bUpdatingScrollBar && _nTopIndex != _vScroll.Value)
				{
					CloseEditor(true);
					_nTopIndex = _vScroll.Value;
					LayoutChanged();
				}
			};
			Controls.Add(_vScroll);
		}

		#region Properties
		/// <summary>The outer border. Default follows LookAndFeel: flat or sunken 3D.</summary>
		public BorderStyles BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; LayoutChanged(); }
		}

		/// <summary>The columns, in the order they were added.</summary>
		public TreeListColumnCollection Columns
		{
			get { return _columns; }
		}

		/// <summary>The root nodes.</summary>
		public TreeListNodes Nodes
		{
			get { return _nodes; }
		}

		/// <summary>The painting style of headers, buttons and check boxes.</summary>
		public UserLookAndFeel LookAndFeel
		{
			get { return _lookAndFeel; }
		}

		/// <summary>Behaviour options.</summary>
		public TreeListOptionsBehavior OptionsBehavior
		{
			get { return _optionsBehavior; }
		}

		/// <summary>Context-menu options.</summary>
		public TreeListOptionsMenu OptionsMenu
		{
			get { return _optionsMenu; }
		}

		/// <summary>Selection options.</summary>
		public TreeListOptionsSelection OptionsSelection
		{
			get { return _optionsSelection; }
		}

		/// <summary>Display options.</summary>
		public TreeListOptionsView OptionsView
		{
			get { return _optionsView; }
		}

		/// <summary>The selected nodes.</summary>
		public TreeListMultiSelection Selection
		{
			get { return _selection; }
		}

		/// <summary>The images shown by TreeListNode.SelectImageIndex (an ImageList), or null.</summary>
		public object SelectImageList
		{
			get { return _selectImageList; }
			set { _selectImageList = value; LayoutChanged(); }
		}

		/// <summary>The images shown by TreeListNode.StateImageIndex (an ImageList), or null.</summary>
		public object StateImageList
		{
			get { return _stateImageList; }
			set { _stateImageList = value; LayoutChanged(); }
		}

		/// <summary>
		/// The node with the keyboard focus. Setting it expands its parents, scrolls it into view,
		/// selects it alone and raises AfterFocusNode.
		/// </summary>
		public TreeListNode FocusedNode
		{
			get { return _focusedNode; }
			set { FocusNode(value, Keys.None); }
		}

		/// <summary>The layout of the tree, created by CreateViewInfo on first use.</summary>
		internal TreeListViewInfo ViewInfo
		{
			get
			{
				if (_viewInfo == null)
				{
					_viewInfo = CreateViewInfo();
				}
				return _viewInfo;
			}
		}
		#endregion

		#region Nodes
		/// <summary>
		/// Adds a node under parentNode (null: a root node). nodeData is an array holding a value per
		/// column in Columns order, or a single value for the first column. The first node appended to
		/// a tree with no focused node becomes the focused node.
		/// </summary>
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
		{
			if (parentNode != null && parentNode.TreeList != this)
			{
				throw new ArgumentException("The parent node belongs to another tree list.", "parentNode");
			}
			object[] values;
			object[] arrData = nodeData as object[];
			if (arrData != null)
			{
				values = new object[arrData.Length];
				Array.Copy(arrData, values, arrData.Length);
			}
			else
			{
				values = (nodeData == null) ? new object[0] : new object[] { nodeData };
			}
			TreeListNode node = new TreeListNode(this, parentNode, values);
			((parentNode == null) ? _nodes : parentNode.Nodes).Add(node);
			_bNodesDirty = true;
			LayoutChanged();
			if (_focusedNode == null && parentNode == null)
			{
				FocusNode(node, Keys.None);
			}
			return node;
		}

		/// <summary>Creates the layout object; a subclass may return its own TreeListViewInfo.</summary>
		protected virtual TreeListViewInfo CreateViewInfo()
		{
			return new TreeListViewInfo(this);
		}

		internal void OnNodeExpandedChanged(TreeListNode node)
		{
			_bNodesDirty = true;
			// A focused node hidden by the collapse hands the focus to the collapsed node.
			if (!node.Expanded && _focusedNode != null && IsAncestor(node, _focusedNode))
			{
				FocusNode(node, Keys.None);
			}
			LayoutChanged();
		}

		internal void OnNodeValueChanged(TreeListNode node)
		{
			if (GetSortColumn() != null)
			{
				_bNodesDirty = true;
			}
			LayoutChanged();
		}

		internal void OnColumnSortChanged(TreeListColumn column)
		{
			if (column.SortOrder != SortOrder.None)
			{
				foreach (TreeListColumn other in _columns)
				{
					if (other != column)
					{
						other.SetSortOrderQuietly(SortOrder.None);
					}
				}
			}
			_bNodesDirty = true;
			LayoutChanged();
		}

		private static bool IsAncestor(TreeListNode ancestor, TreeListNode node)
		{
			for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
			{
				if (parent == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		private TreeListColumn GetSortColumn()
		{
			foreach (TreeListColumn column in _columns)
			{
				if (column.SortOrder != SortOrder.None)
				{
					return column;
				}
			}
			return null;
		}

		/// <summary>The shown nodes in display order: expanded levels, each sorted by the sort column.</summary>
		private List<TreeListNode> GetVisibleNodes()
		{
			if (_bNodesDirty)
			{
				List<TreeListNode> listNodes = new List<TreeListNode>();
				AddVisibleNodes(listNodes, _nodes, GetSortColumn());
				_listVisibleNodes = listNodes;
				_bNodesDirty = false;
			}
			return _listVisibleNodes;
		}

		private void AddVisibleNodes(List<TreeListNode> listNodes, TreeListNodes nodes, TreeListColumn sortColumn)
		{
			IEnumerable<TreeListNode> ordered = nodes.ToList();
			if (sortColumn != null)
			{
				// OrderBy is a stable sort, so equal nodes keep their appended order.
				ordered = ordered.OrderBy(n => n, Comparer<TreeListNode>.Create(delegate(TreeListNode n1, TreeListNode n2) { return CompareNodes(n1, n2, sortColumn); })).ToList();
			}
			foreach (TreeListNode node in ordered)
			{
				listNodes.Add(node);
				if (node.Expanded && node.HasChildren)
				{
					AddVisibleNodes(listNodes, node.Nodes, sortColumn);
				}
			}
		}

		private int CompareNodes(TreeListNode node1, TreeListNode node2, TreeListColumn column)
		{
			if (node1 == node2)
			{
				return 0;
			}
			object value1 = node1.GetValue(column);
			object value2 = node2.GetValue(column);
			int nResult = CompareValues(value1, value2);
			CompareNodeValuesEventHandler handler = CompareNodeValues;
			if (handler != null)
			{
				CompareNodeValuesEventArgs e = new CompareNodeValuesEventArgs(node1, node2, value1, value2, column, nResult);
				handler(this, e);
				nResult = e.Result;
			}
			return (column.SortOrder == SortOrder.Descending) ? -nResult : nResult;
		}

		/// <summary>Null first; values of one comparable type by CompareTo; else their text, ignoring case.</summary>
		private static int CompareValues(object value1, object value2)
		{
			if (value1 == null || value2 == null)
			{
				return (value1 == null) ? ((value2 == null) ? 0 : -1) : 1;
			}
			if (value1.GetType() == value2.GetType() && value1 is IComparable)
			{
				return ((IComparable)value1).CompareTo(value2);
			}
			return string.Compare(Convert.ToString(value1, CultureInfo.CurrentCulture), Convert.ToString(value2, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
		}
		#endregion

		#region Focus and selection
		/// <summary>
		/// Focuses a node and updates the selection as a click with the given modifier keys would:
		/// none selects it alone, Control toggles it, Shift selects the range from the anchor (the
		/// modifiers count only with OptionsSelection.MultiSelect).
		/// </summary>
		private void FocusNode(TreeListNode node, Keys modifiers)
		{
			if (node != null && node.TreeList != this)
			{
				throw new ArgumentException("The node belongs to another tree list.", "node");
			}
			CloseEditor(true);
			if (node != null)
			{
				for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
				{
					if (!parent.Expanded)
					{
						parent.Expanded = true;
					}
				}
			}

			bool bMulti = _optionsSelection.MultiSelect;
			if (node == null)
			{
				_selection.Set(new TreeListNode[0]);
			}
			else if (bMulti && (modifiers & Keys.Shift) == Keys.Shift && _selectionAnchor != null)
			{
				List<TreeListNode> listVisible = GetVisibleNodes();
				int nFrom = listVisible.IndexOf(_selectionAnchor);
				int nTo = listVisible.IndexOf(node);
				if (nFrom < 0)
				{
					nFrom = nTo;
				}
				List<TreeListNode> listRange = listVisible.GetRange(Math.Min(nFrom, nTo), Math.Abs(nTo - nFrom) + 1);
				if ((modifiers & Keys.Control) == Keys.Control)
				{
					listRange.InsertRange(0, _selection.Cast<TreeListNode>());
				}
				_selection.Set(listRange);
			}
			else if (bMulti && (modifiers & Keys.Control) == Keys.Control)
			{
				_selection.Toggle(node);
				_selectionAnchor = node;
			}
			else
			{
				_selection.Set(new TreeListNode[] { node });
				_selectionAnchor = node;
			}

			bool bChanged = (_focusedNode != node);
			_focusedNode = node;
			if (node != null)
			{
				MakeVisible(node);
			}
			Invalidate();
			if (bChanged)
			{
				NodeEventHandler handler = AfterFocusNode;
				if (handler != null)
				{
					handler(this, new NodeEventArgs(node));
				}
			}
		}

		private void OnSelectionOptionsChanged()
		{
			if (!_optionsSelection.MultiSelect)
			{
				_selection.Set(new TreeListNode[] { _focusedNode });
			}
			LayoutChanged();
		}

		/// <summary>Scrolls so the node's row is shown whole.</summary>
		private void MakeVisible(TreeListNode node)
		{
			EnsureLayout();
			int nIndex = GetVisibleNodes().IndexOf(node);
			if (nIndex < 0)
			{
				return;
			}
			int nFit = ViewInfo.RowsFitting;
			if (nIndex < _nTopIndex)
			{
				SetTopIndex(nIndex);
			}
			else if (nIndex >= _nTopIndex + nFit)
			{
				SetTopIndex(nIndex - nFit + 1);
			}
		}

		private void SetTopIndex(int nTopIndex)
		{
			int nMax = Math.Max(0, GetVisibleNodes().Count - ViewInfo.RowsFitting);
			nTopIndex = Math.Max(0, Math.Min(nTopIndex, nMax));
			if (nTopIndex != _nTopIndex)
			{
				CloseEditor(true);
				_nTopIndex = nTopIndex;
				LayoutChanged();
			}
		}

		/// <summary>Toggles the node's check mark as the user did and raises AfterCheckNode.</summary>
		private void ToggleCheck(TreeListNode node)
		{
			node.Checked = !node.Checked;
			NodeEventHandler handler = AfterCheckNode;
			if (handler != null)
			{
				handler(this, new NodeEventArgs(node));
			}
		}
		#endregion

		#region In-place editor
		/// <summary>
		/// Shows an editor over the cell of an editable column: a check box for a bool value (toggled
		/// at once when bToggle), a text box otherwise. Raises ShownEditor.
		/// </summary>
		private void ShowEditor(TreeListNode node, TreeListColumn column, bool bToggle)
		{
			if (node == null || column == null || !column.OptionsColumn.AllowEdit)
			{
				return;
			}
			CloseEditor(true);
			EnsureLayout();
			Rectangle rcCell = ViewInfo.GetCellDataBounds(ViewInfo.FindRow(node), ViewInfo.FindColumn(column));
			if (rcCell.Width <= 2 || rcCell.Height <= 2)
			{
				return;
			}
			object value = node.GetValue(column);
			_editNode = node;
			_editColumn = column;
			if (value is bool)
			{
				CheckBox checkBox = new CheckBox();
				checkBox.Checked = (bool)value;
				checkBox.BackColor = SystemColors.Window;
				checkBox.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
				checkBox.Bounds = rcCell;
				checkBox.CheckedChanged += delegate(object sender, EventArgs e) { PostEditorValue(); };
				checkBox.KeyDown += OnEditorKeyDown;
				_editor = checkBox;
			}
			else
			{
				TextBox textBox = new TextBox();
				textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				textBox.Font = Font;
				textBox.Text = Convert.ToString(value, CultureInfo.CurrentCulture);
				textBox.Bounds = new Rectangle(rcCell.X, rcCell.Y + Math.Max(0, (rcCell.Height - textBox.PreferredHeight) / 2), rcCell.Width, Math.Min(rcCell.Height, textBox.PreferredHeight));
				textBox.KeyDown += OnEditorKeyDown;
				_editor = textBox;
			}
			_editor.LostFocus += delegate(object sender, EventArgs e) { CloseEditor(true); };
			Controls.Add(_editor);
			_editor.Focus();
			EventHandler handler = ShownEditor;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
			CheckBox checkEditor = _editor as CheckBox;
			if (bToggle && checkEditor != null)
			{
				checkEditor.Checked = !checkEditor.Checked;
			}
		}

		private void OnEditorKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter)
			{
				CloseEditor(e.KeyCode == Keys.Enter);
				Focus();
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		/// <summary>
		/// Stores the editor's value in its cell when it differs and raises CellValueChanged. Text for a
		/// non-string cell is converted to the cell's type; text that doesn't convert is not stored.
		/// </summary>
		private void PostEditorValue()
		{
			if (_editor == null)
			{
				return;
			}
			object oldValue = _editNode.GetValue(_editColumn);
			object newValue;
			CheckBox checkBox = _editor as CheckBox;
			if (checkBox != null)
			{
				newValue = checkBox.Checked;
			}
			else
			{
				newValue = _editor.Text;
				if (oldValue != null && !(oldValue is string))
				{
					try
					{
						newValue = Convert.ChangeType(_editor.Text, oldValue.GetType(), CultureInfo.CurrentCulture);
					}
					catch (Exception ex)
					{
						if (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
						{
							return;
						}
						throw;
					}
				}
			}
			if (object.Equals(oldValue, newValue))
			{
				return;
			}
			_editNode.SetValue(_editColumn, newValue);
			CellValueChangedEventHandler handler = CellValueChanged;
			if (handler != null)
			{
				handler(this, new CellValueChangedEventArgs(_editColumn, _editNode, newValue));
			}
		}

		/// <summary>Removes the editor, storing its value first when bPost.</summary>
		private void CloseEditor(bool bPost)
		{
			if (_editor == null || _bClosingEditor)
			{
				return;
			}
			_bClosingEditor = true;
			try
			{
				if (bPost && !(_editor is CheckBox))
				{
					PostEditorValue();
				}
				Control editor = _editor;
				_editor = null;
				_editNode = null;
				_editColumn = null;
				Controls.Remove(editor);
				editor.Dispose();
			}
			finally
			{
				_bClosingEditor = false;
			}
		}
		#endregion

		#region Layout
		/// <summary>Marks the layout for recalculation and repaints (not before EndInit).</summary>
		internal void LayoutChanged()
		{
			_bLayoutDirty = true;
			if (_nInitCount == 0)
			{
				Invalidate();
			}
		}

		private int BorderWidth
		{
			get
			{
				BorderStyles borderStyle = _borderStyle;
				if (borderStyle == BorderStyles.Default)
				{
					borderStyle = (_lookAndFeel.ActiveStyle == LookAndFeelStyle.Style3D) ? BorderStyles.Style3D : BorderStyles.Flat;
				}
				return (borderStyle == BorderStyles.Style3D) ? 2 : 1;
			}
		}

		/// <summary>Recalculates the layout when something changed since the last time.</summary>
		private void EnsureLayout()
		{
			if (!_bLayoutDirty)
			{
				return;
			}
			_bLayoutDirty = false;
			int nBorder = BorderWidth;
			Rectangle rcInner = Rectangle.Inflate(ClientRectangle, -nBorder, -nBorder);
			if (rcInner.Width < 0 || rcInner.Height < 0)
			{
				rcInner = Rectangle.Empty;
			}
			List<TreeListNode> listVisible = GetVisibleNodes();
			TreeListViewInfo viewInfo = ViewInfo;
			viewInfo.CalcBounds(rcInner, _nCustomRowHeight);
			int nFit = viewInfo.RowsFitting;
			bool bScroll = listVisible.Count > nFit;
			if (bScroll)
			{
				int nScrollWidth = SystemInformation.VerticalScrollBarWidth;
				_vScroll.Bounds = new Rectangle(rcInner.Right - nScrollWidth, rcInner.Top, nScrollWidth, rcInner.Height);
				rcInner.Width = Math.Max(0, rcInner.Width - nScrollWidth);
				viewInfo.CalcBounds(rcInner, _nCustomRowHeight);
			}
			_nTopIndex = Math.Max(0, Math.Min(_nTopIndex, listVisible.Count - nFit));
			_bUpdatingScrollBar = true;
			try
			{
				if (bScroll)
				{
					_vScroll.Minimum = 0;
					_vScroll.Maximum = listVisible.Count - 1;
					_vScroll.LargeChange = nFit;
					_vScroll.SmallChange = 1;
					_vScroll.Value = _nTopIndex;
				}
				if (_vScroll.Visible != bScroll)
				{
					_vScroll.Visible = bScroll;
				}
			}
			finally
			{
				_bUpdatingScrollBar = false;
			}
			viewInfo.CalcViewInfo(_columns.GetVisibleColumns(), listVisible, _nTopIndex);
		}

		/// <summary>Re-lays out after the size changed.</summary>
		protected override void OnResize(EventArgs e)
		{
			CloseEditor(true);
			LayoutChanged();
			base.OnResize(e);
		}

		/// <summary>Re-lays out for the new font (row and header heights follow it).</summary>
		protected override void OnFontChanged(EventArgs e)
		{
			LayoutChanged();
			base.OnFontChanged(e);
		}
		#endregion

		#region ISupportInitialize
		/// <summary>Holds back layout while the designer code sets the tree up.</summary>
		public void BeginInit()
		{
			_nInitCount++;
		}

		/// <summary>Ends the set-up started by BeginInit and lays the tree out.</summary>
		public void EndInit()
		{
			if (_nInitCount > 0)
			{
				_nInitCount--;
			}
			if (_nInitCount == 0)
			{
				_bNodesDirty = true;
				LayoutChanged();
			}
		}
		#endregion

		#region Hit testing
		private enum HitKind { None, Column, ColumnEdge, Button, CheckBox, Cell, Indicator, RowEdge }

		private struct HitInfo
		{
			internal HitKind Kind;
			internal ColumnInfo Column;
			internal RowInfo Row;
		}

		private HitInfo CalcHit(Point pt)
		{
			EnsureLayout();
			TreeListViewInfo viewInfo = ViewInfo;
			HitInfo hit = new HitInfo();
			if (viewInfo.HeaderBounds.Contains(pt))
			{
				for (int i = 0; i < viewInfo.ColumnsInfo.Count; i++)
				{
					ColumnInfo ci = viewInfo.ColumnsInfo[i];
					// The edge between two columns resizes the left one; the last column's right edge is the
					// tree's edge and stays put because the columns fill the width.
					if (i < viewInfo.ColumnsInfo.Count - 1 && Math.Abs(pt.X - ci.Bounds.Right) <= ColumnEdgeTolerance)
					{
						hit.Kind = HitKind.ColumnEdge;
						hit.Column = ci;
						return hit;
					}
				}
				foreach (ColumnInfo ci in viewInfo.ColumnsInfo)
				{
					if (ci.Bounds.Contains(pt))
					{
						hit.Kind = HitKind.Column;
						hit.Column = ci;
						return hit;
					}
				}
				return hit;
			}
			foreach (RowInfo ri in viewInfo.RowsInfo)
			{
				if (!ri.Bounds.Contains(pt))
				{
					continue;
				}
				hit.Row = ri;
				if (!ri.IndicatorBounds.IsEmpty && ri.IndicatorBounds.Contains(pt))
				{
					hit.Kind = (_optionsBehavior.ResizeNodes && ri.Bounds.Bottom - pt.Y <= ColumnEdgeTolerance) ? HitKind.RowEdge : HitKind.Indicator;
					return hit;
				}
				if (!ri.ButtonBounds.IsEmpty && Rectangle.Inflate(ri.ButtonBounds, 3, 3).Contains(pt))
				{
					hit.Kind = HitKind.Button;
					return hit;
				}
				if (!ri.CheckBounds.IsEmpty && Rectangle.Inflate(ri.CheckBounds, 2, 2).Contains(pt))
				{
					hit.Kind = HitKind.CheckBox;
					return hit;
				}
				hit.Kind = HitKind.Cell;
				foreach (ColumnInfo ci in viewInfo.ColumnsInfo)
				{
					if (pt.X >= ci.Bounds.Left && pt.X < ci.Bounds.Right)
					{
						hit.Column = ci;
					}
				}
				return hit;
			}
			return hit;
		}
		#endregion

		#region Mouse and keyboard
		/// <summary>Handles clicks on headers, buttons, check boxes and cells.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!Focused)
			{
				Focus();
			}
			HitInfo hit = CalcHit(e.Location);
			if (e.Button == MouseButtons.Right)
			{
				if (hit.Kind == HitKind.Column && _optionsMenu.EnableColumnMenu)
				{
					ShowColumnMenu(hit.Column.Column, e.Location);
				}
				else if (hit.Row != null && !_selection.Contains(hit.Row.Node))
				{
					FocusNode(hit.Row.Node, Keys.None);
				}
				return;
			}
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			switch (hit.Kind)
			{
				case HitKind.ColumnEdge:
					CloseEditor(true);
					StartColumnResize(hit.Column.Column, e.X);
					break;
				case HitKind.Column:
					CloseEditor(true);
					_pressedColumn = hit.Column.Column;
					_nDragStartX = e.X;
					Invalidate();
					break;
				case HitKind.RowEdge:
					CloseEditor(true);
					_resizingRow = hit.Row;
					break;
				case HitKind.Button:
					hit.Row.Node.Expanded = !hit.Row.Node.Expanded;
					break;
				case HitKind.CheckBox:
					FocusNode(hit.Row.Node, Keys.None);
					ToggleCheck(hit.Row.Node);
					break;
				case HitKind.Indicator:
				case HitKind.Cell:
					TreeListNode node = hit.Row.Node;
					TreeListColumn column = (hit.Column != null) ? hit.Column.Column : null;
					bool bCellWasFocused = (node == _focusedNode && column == _focusedColumn);
					FocusNode(node, ModifierKeys);
					if (column != null)
					{
						_focusedColumn = column;
						Invalidate();
					}
					if (column != null && hit.Kind == HitKind.Cell && (ModifierKeys & (Keys.Control | Keys.Shift)) == Keys.None)
					{
						bool bBoolCell = node.GetValue(column) is bool;
						if (bBoolCell || bCellWasFocused)
						{
							ShowEditor(node, column, bBoolCell);
						}
					}
					break;
			}
		}

		/// <summary>Drags column edges, column headers and row edges; sets the cursor over edges.</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_resizingColumn != null)
			{
				int nDelta = e.X - _nDragStartX;
				nDelta = Math.Max(nDelta, MinColumnWidth - _nResizeStartWidth);
				nDelta = Math.Min(nDelta, _nResizeNextStartWidth - MinColumnWidth);
				_resizingColumn.Width = _nResizeStartWidth + nDelta;
				_resizingNextColumn.Width = _nResizeNextStartWidth - nDelta;
				return;
			}
			if (_resizingRow != null)
			{
				_nCustomRowHeight = Math.Max(1, e.Y - _resizingRow.Bounds.Top);
				LayoutChanged();
				return;
			}
			if (_pressedColumn != null)
			{
				if (!_bMovingColumn && _pressedColumn.OptionsColumn.AllowMove && Math.Abs(e.X - _nDragStartX) > SystemInformation.DragSize.Width)
				{
					_bMovingColumn = true;
				}
				if (_bMovingColumn)
				{
					_nMoveBoundary = GetMoveBoundary(e.X);
					Invalidate();
				}
				return;
			}
			HitInfo hit = CalcHit(e.Location);
			Cursor = (hit.Kind == HitKind.ColumnEdge) ? Cursors.VSplit : ((hit.Kind == HitKind.RowEdge) ? Cursors.HSplit : Cursors.Default);
		}

		/// <summary>Ends a drag: drops a moved column, or sorts by a clicked header.</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_pressedColumn != null)
			{
				TreeListColumn column = _pressedColumn;
				_pressedColumn = null;
				if (_bMovingColumn)
				{
					int nFrom = column.VisibleIndex;
					int nBoundary = GetMoveBoundary(e.X);
					column.VisibleIndex = (nBoundary > nFrom) ? nBoundary - 1 : nBoundary;
				}
				else if (column.OptionsColumn.AllowSort && ViewInfo.HeaderBounds.Contains(e.Location))
				{
					column.SortOrder = (column.SortOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
				}
				_bMovingColumn = false;
				_nMoveBoundary = -1;
				Invalidate();
			}
			_resizingColumn = null;
			_resizingNextColumn = null;
			_resizingRow = null;
		}

		/// <summary>A double click on a row with children expands or collapses it.</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			HitInfo hit = CalcHit(e.Location);
			if (e.Button == MouseButtons.Left && (hit.Kind == HitKind.Cell || hit.Kind == HitKind.Indicator) && hit.Row.Node.HasChildren && _editor == null)
			{
				hit.Row.Node.Expanded = !hit.Row.Node.Expanded;
			}
		}

		/// <summary>Scrolls by the system's wheel step.</summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			int nLines = Math.Max(1, SystemInformation.MouseWheelScrollLines);
			SetTopIndex(_nTopIndex - Math.Sign(e.Delta) * nLines);
		}

		/// <summary>Arrows, paging keys and Space belong to the tree.</summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Space:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Moves the focus (Shift extends the selection), expands and collapses (Right, Left), checks
		/// (Space) and starts editing the focused cell (F2).
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			List<TreeListNode> listVisible = GetVisibleNodes();
			if (listVisible.Count == 0)
			{
				return;
			}
			int nIndex = (_focusedNode != null) ? listVisible.IndexOf(_focusedNode) : -1;
			int nPage = Math.Max(1, ViewInfo.RowsFitting - 1);
			int nTarget = -2;
			switch (e.KeyCode)
			{
				case Keys.Up: nTarget = Math.Max(0, nIndex - 1); break;
				case Keys.Down: nTarget = Math.Min(listVisible.Count - 1, nIndex + 1); break;
				case Keys.Home: nTarget = 0; break;
				case Keys.End: nTarget = listVisible.Count - 1; break;
				case Keys.PageUp: nTarget = Math.Max(0, nIndex - nPage); break;
				case Keys.PageDown: nTarget = Math.Min(listVisible.Count - 1, Math.Max(0, nIndex) + nPage); break;
				case Keys.Left:
					if (_focusedNode != null && _focusedNode.Expanded)
					{
						_focusedNode.Expanded = false;
					}
					else if (_focusedNode != null && _focusedNode.ParentNode != null)
					{
						FocusNode(_focusedNode.ParentNode, Keys.None);
					}
					break;
				case Keys.Right:
					if (_focusedNode != null && _focusedNode.HasChildren)
					{
						if (!_focusedNode.Expanded)
						{
							_focusedNode.Expanded = true;
						}
						else
						{
							FocusNode(_focusedNode.Nodes[0], Keys.None);
						}
					}
					break;
				case Keys.Space:
					if (_focusedNode != null && _optionsView.ShowCheckBoxes)
					{
						ToggleCheck(_focusedNode);
					}
					break;
				case Keys.F2:
					ShowEditor(_focusedNode, _focusedColumn ?? FirstVisibleColumn(), false);
					break;
				default:
					return;
			}
			if (nTarget >= 0)
			{
				FocusNode(listVisible[nTarget], e.Modifiers & Keys.Shift);
			}
			e.Handled = true;
		}

		/// <summary>Repaints the selection in its focused or unfocused colours.</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <summary>Repaints the selection in its focused or unfocused colours.</summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		private TreeListColumn FirstVisibleColumn()
		{
			List<TreeListColumn> listColumns = _columns.GetVisibleColumns();
			return (listColumns.Count > 0) ? listColumns[0] : null;
		}

		/// <summary>
		/// Starts resizing a column against its right neighbour. All visible widths are first set to
		/// their drawn widths, so the two columns then follow the mouse exactly.
		/// </summary>
		private void StartColumnResize(TreeListColumn column, int x)
		{
			List<ColumnInfo> listInfo = new List<ColumnInfo>(ViewInfo.ColumnsInfo);
			int nIndex = listInfo.FindIndex(delegate(ColumnInfo ci) { return ci.Column == column; });
			if (nIndex < 0 || nIndex + 1 >= listInfo.Count)
			{
				return;
			}
			foreach (ColumnInfo ci in listInfo)
			{
				ci.Column.Width = Math.Max(1, ci.Bounds.Width);
			}
			_resizingColumn = column;
			_resizingNextColumn = listInfo[nIndex + 1].Column;
			_nResizeStartWidth = _resizingColumn.Width;
			_nResizeNextStartWidth = _resizingNextColumn.Width;
			_nDragStartX = x;
		}

		/// <summary>The column boundary (0 = before the first visible column) nearest to x.</summary>
		private int GetMoveBoundary(int x)
		{
			List<ColumnInfo> listInfo = ViewInfo.ColumnsInfo;
			for (int i = 0; i < listInfo.Count; i++)
			{
				if (x < listInfo[i].Bounds.Left + listInfo[i].Bounds.Width / 2)
				{
					return i;
				}
			}
			return listInfo.Count;
		}

		/// <summary>The column header menu: sort ascending, sort descending, clear sorting.</summary>
		private void ShowColumnMenu(TreeListColumn column, Point pt)
		{
			ContextMenu menu = new ContextMenu();
			MenuItem itemAscending = new MenuItem("Sort Ascending", delegate(object sender, EventArgs e) { column.SortOrder = SortOrder.Ascending; });
			MenuItem itemDescending = new MenuItem("Sort Descending", delegate(object sender, EventArgs e) { column.SortOrder = SortOrder.Descending; });
			MenuItem itemClear = new MenuItem("Clear Sorting", delegate(object sender, EventArgs e) { column.SortOrder = SortOrder.None; });
			itemAscending.Enabled = column.OptionsColumn.AllowSort;
			itemAscending.Checked = (column.SortOrder == SortOrder.Ascending);
			itemDescending.Enabled = column.OptionsColumn.AllowSort;
			itemDescending.Checked = (column.SortOrder == SortOrder.Descending);
			itemClear.Enabled = column.OptionsColumn.AllowSort && column.SortOrder != SortOrder.None;
			menu.MenuItems.AddRange(new MenuItem[] { itemAscending, itemDescending, itemClear });
			menu.Show(this, pt);
		}
		#endregion

		#region Painting
		/// <summary>Paints the border, header, indicator and rows.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureLayout();
			Graphics g = e.Graphics;
			TreeListViewInfo viewInfo = ViewInfo;
			g.FillRectangle(SystemBrushes.Window, ClientRectangle);
			using (SolidBrush brushBack = new SolidBrush(BackColor))
			{
				g.FillRectangle(brushBack, viewInfo.RowsBounds);
			}
			DrawHeader(g, viewInfo);
			foreach (RowInfo ri in viewInfo.RowsInfo)
			{
				DrawRow(g, viewInfo, ri);
			}
			DrawBorder(g);
			base.OnPaint(e);
		}

		private void DrawBorder(Graphics g)
		{
			Rectangle rc = ClientRectangle;
			if (BorderWidth == 2)
			{
				ControlPaint.DrawBorder3D(g, rc, Border3DStyle.Sunken);
			}
			else
			{
				ControlPaint.DrawBorder(g, rc, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			}
		}

		private void DrawHeader(Graphics g, TreeListViewInfo viewInfo)
		{
			Rectangle rcHeader = viewInfo.HeaderBounds;
			if (rcHeader.Height <= 0)
			{
				return;
			}
			if (viewInfo.RC.IndicatorWidth > 0)
			{
				DrawHeaderCell(g, new Rectangle(rcHeader.X, rcHeader.Y, viewInfo.RC.IndicatorWidth, rcHeader.Height), string.Empty, SortOrder.None, false);
			}
			int nRight = rcHeader.X + viewInfo.RC.IndicatorWidth;
			foreach (ColumnInfo ci in viewInfo.ColumnsInfo)
			{
				bool bPressed = (ci.Column == _pressedColumn && !_bMovingColumn);
				DrawHeaderCell(g, ci.Bounds, ci.Column.Caption, ci.Column.SortOrder, bPressed);
				nRight = ci.Bounds.Right;
			}
			if (nRight < rcHeader.Right)
			{
				DrawHeaderCell(g, Rectangle.FromLTRB(nRight, rcHeader.Y, rcHeader.Right, rcHeader.Bottom), string.Empty, SortOrder.None, false);
			}
			if (_bMovingColumn && _nMoveBoundary >= 0 && viewInfo.ColumnsInfo.Count > 0)
			{
				int x = (_nMoveBoundary < viewInfo.ColumnsInfo.Count) ? viewInfo.ColumnsInfo[_nMoveBoundary].Bounds.Left : viewInfo.ColumnsInfo[viewInfo.ColumnsInfo.Count - 1].Bounds.Right - 1;
				using (Pen pen = new Pen(SystemColors.Highlight, 3))
				{
					g.DrawLine(pen, x, rcHeader.Top, x, rcHeader.Bottom);
				}
			}
		}

		private void DrawHeaderCell(Graphics g, Rectangle rc, string strText, SortOrder sortOrder, bool bPressed)
		{
			if (rc.Width <= 0 || rc.Height <= 0)
			{
				return;
			}
			VisualStyleElement element = bPressed ? VisualStyleElement.Header.Item.Pressed : VisualStyleElement.Header.Item.Normal;
			if (_lookAndFeel.ActiveUseWindowsXPTheme && VisualStyleRenderer.IsElementDefined(element))
			{
				new VisualStyleRenderer(element).DrawBackground(g, rc);
			}
			else if (_lookAndFeel.ActiveStyle == LookAndFeelStyle.Style3D)
			{
				ControlPaint.DrawButton(g, rc, bPressed ? ButtonState.Pushed : ButtonState.Normal);
			}
			else
			{
				g.FillRectangle(bPressed ? SystemBrushes.ControlLight : SystemBrushes.Control, rc);
				g.DrawLine(SystemPens.ControlDark, rc.Right - 1, rc.Top, rc.Right - 1, rc.Bottom - 1);
				g.DrawLine(SystemPens.ControlDark, rc.Left, rc.Bottom - 1, rc.Right - 1, rc.Bottom - 1);
			}
			Rectangle rcText = Rectangle.Inflate(rc, -4, 0);
			if (sortOrder != SortOrder.None && rcText.Width > 16)
			{
				rcText.Width -= 12;
				int xGlyph = rcText.Right + 2;
				int yMid = rc.Top + rc.Height / 2;
				Point[] glyph = (sortOrder == SortOrder.Ascending)
					? new Point[] { new Point(xGlyph, yMid + 2), new Point(xGlyph + 8, yMid + 2), new Point(xGlyph + 4, yMid - 2) }
					: new Point[] { new Point(xGlyph, yMid - 2), new Point(xGlyph + 8, yMid - 2), new Point(xGlyph + 4, yMid + 2) };
				g.FillPolygon(SystemBrushes.ControlDarkDark, glyph);
			}
			if (bPressed)
			{
				rcText.Offset(1, 1);
			}
			TextRenderer.DrawText(g, strText, Font, rcText, SystemColors.ControlText,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}

		private void DrawRow(Graphics g, TreeListViewInfo viewInfo, RowInfo ri)
		{
			TreeListNode node = ri.Node;
			bool bSelected = _selection.Contains(node);
			bool bFocusedRow = (node == _focusedNode);
			Color clrSelBack = Focused ? SystemColors.Highlight : SystemColors.Control;
			Color clrSelText = Focused ? SystemColors.HighlightText : SystemColors.ControlText;
			ColumnInfo ciFocused = (bFocusedRow && _optionsSelection.EnableAppearanceFocusedCell && _focusedColumn != null) ? viewInfo.FindColumn(_focusedColumn) : null;

			if (!ri.IndicatorBounds.IsEmpty)
			{
				DrawHeaderCell(g, ri.IndicatorBounds, string.Empty, SortOrder.None, false);
				if (bFocusedRow)
				{
					int yMid = ri.IndicatorBounds.Top + ri.IndicatorBounds.Height / 2;
					int x = ri.IndicatorBounds.Left + 3;
					g.FillPolygon(SystemBrushes.ControlText, new Point[] { new Point(x, yMid - 4), new Point(x + 4, yMid), new Point(x, yMid + 4) });
				}
			}

			for (int i = 0; i < viewInfo.ColumnsInfo.Count; i++)
			{
				ColumnInfo ci = viewInfo.ColumnsInfo[i];
				Rectangle rcCell = new Rectangle(ci.Bounds.X, ri.Bounds.Y, ci.Bounds.Width, ri.Bounds.Height);
				Rectangle rcData = viewInfo.GetCellDataBounds(ri, ci);
				bool bWindowCell = !bSelected || ci == ciFocused;
				Color clrText = bWindowCell ? ForeColor : clrSelText;
				if (!bWindowCell)
				{
					using (SolidBrush brush = new SolidBrush(clrSelBack))
					{
						g.FillRectangle(brush, (i == 0) ? Rectangle.FromLTRB(rcData.Left, rcCell.Top, rcCell.Right, rcCell.Bottom) : rcCell);
					}
				}
				if (i == 0)
				{
					DrawTreePart(g, ri);
				}
				DrawCellValue(g, rcData, node.GetValue(ci.Column), clrText);
				g.DrawLine(SystemPens.ControlLight, rcCell.Right - 1, rcCell.Top, rcCell.Right - 1, rcCell.Bottom - 1);
			}
			if (_optionsView.ShowHorzLines)
			{
				int xLeft = ri.Bounds.Left + viewInfo.RC.IndicatorWidth;
				g.DrawLine(SystemPens.ControlLight, xLeft, ri.Bounds.Bottom - 1, ri.Bounds.Right - 1, ri.Bounds.Bottom - 1);
			}
			if (bFocusedRow && Focused && _optionsView.ShowFocusedFrame && viewInfo.ColumnsInfo.Count > 0)
			{
				Rectangle rcFrame = (ciFocused != null)
					? viewInfo.GetCellDataBounds(ri, ciFocused)
					: Rectangle.FromLTRB(ri.DataBounds.Left, ri.Bounds.Top, viewInfo.ColumnsInfo[viewInfo.ColumnsInfo.Count - 1].Bounds.Right, ri.Bounds.Bottom);
				ControlPaint.DrawFocusRectangle(g, rcFrame);
			}
		}

		/// <summary>The first column's tree part: expand button, check box, select and state images.</summary>
		private void DrawTreePart(Graphics g, RowInfo ri)
		{
			TreeListNode node = ri.Node;
			bool bFlat = (_lookAndFeel.ActiveStyle == LookAndFeelStyle.Flat);
			if (!ri.ButtonBounds.IsEmpty)
			{
				Rectangle rc = ri.ButtonBounds;
				g.FillRectangle(SystemBrushes.Window, rc);
				g.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
				int yMid = rc.Top + rc.Height / 2;
				int xMid = rc.Left + rc.Width / 2;
				g.DrawLine(SystemPens.ControlText, rc.Left + 2, yMid, rc.Right - 3, yMid);
				if (!node.Expanded)
				{
					g.DrawLine(SystemPens.ControlText, xMid, rc.Top + 2, xMid, rc.Bottom - 3);
				}
			}
			if (!ri.CheckBounds.IsEmpty)
			{
				if (_lookAndFeel.ActiveUseWindowsXPTheme)
				{
					CheckBoxRenderer.DrawCheckBox(g, ri.CheckBounds.Location, node.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
				}
				else
				{
					ControlPaint.DrawCheckBox(g, ri.CheckBounds, (node.Checked ? ButtonState.Checked : ButtonState.Normal) | (bFlat ? ButtonState.Flat : ButtonState.Normal));
				}
			}
			DrawImage(g, _selectImageList as ImageList, node.SelectImageIndex, ri.SelectImageLocation);
			DrawImage(g, _stateImageList as ImageList, node.StateImageIndex, ri.StateImageLocation);
		}

		private static void DrawImage(Graphics g, ImageList imageList, int nIndex, Point pt)
		{
			if (imageList != null && nIndex >= 0 && nIndex < imageList.Images.Count)
			{
				imageList.Draw(g, pt, nIndex);
			}
		}

		/// <summary>A bool value as a check mark centred in the cell, anything else as its text.</summary>
		private void DrawCellValue(Graphics g, Rectangle rc, object value, Color clrText)
		{
			if (rc.Width <= 0 || value == null)
			{
				return;
			}
			if (value is bool)
			{
				Rectangle rcCheck = new Rectangle(rc.Left + (rc.Width - 13) / 2, rc.Top + (rc.Height - 13) / 2, 13, 13);
				ButtonState state = ((bool)value ? ButtonState.Checked : ButtonState.Normal) | ((_lookAndFeel.ActiveStyle == LookAndFeelStyle.Flat) ? ButtonState.Flat : ButtonState.Normal);
				ControlPaint.DrawCheckBox(g, rcCheck, state);
				return;
			}
			TextRenderer.DrawText(g, Convert.ToString(value, CultureInfo.CurrentCulture), Font, Rectangle.Inflate(rc, -2, 0), clrText,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
		}
		#endregion
	}
}
