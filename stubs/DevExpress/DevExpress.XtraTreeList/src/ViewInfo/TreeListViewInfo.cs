// Stands in for DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo (not served): works out where the header, the
// columns and each visible row of a tree list are drawn. A subclass can move a row's images and data by
// overriding GetDataBoundsLocation, CalcSelectImage and CalcStateImage.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.ViewInfo
{
	/// <summary>
	/// The layout of a TreeList. A row of the first visible column holds, left to right: the indent
	/// (one LevelWidth per level, plus one when OptionsView.ShowRoot is on; the last holds the expand
	/// button), the check box, the select image, the state image and then the data.
	/// </summary>
	public class TreeListViewInfo
	{
		private readonly TreeList _treeList;
		private readonly ResourceInfo _rc = new ResourceInfo();

		internal Rectangle ClientBounds;
		internal Rectangle HeaderBounds;
		internal Rectangle RowsBounds;
		internal readonly List<ColumnInfo> ColumnsInfo = new List<ColumnInfo>();
		internal readonly List<RowInfo> RowsInfo = new List<RowInfo>();
		private int _nTreeColumnLeft;
		private int _nTreeColumnRight;

		/// <summary>Creates the layout object of the given tree.</summary>
		public TreeListViewInfo(TreeList treeList)
		{
			if (treeList == null)
			{
				throw new ArgumentNullException("treeList");
			}
			_treeList = treeList;
		}

		/// <summary>The tree this layout belongs to.</summary>
		public TreeList TreeList
		{
			get { return _treeList; }
		}

		/// <summary>The element sizes of the tree.</summary>
		public ResourceInfo RC
		{
			get { return _rc; }
		}

		/// <summary>The number of whole rows that fit in the rows area.</summary>
		internal int RowsFitting
		{
			get { return Math.Max(1, RowsBounds.Height / Math.Max(1, _rc.RowHeight)); }
		}

		/// <summary>
		/// Works out the element sizes and the header, column and rows areas inside rcClient.
		/// </summary>
		internal void CalcBounds(Rectangle rcClient, int nCustomRowHeight)
		{
			_rc.Calc(_treeList, nCustomRowHeight);
			ClientBounds = rcClient;
			HeaderBounds = new Rectangle(rcClient.X, rcClient.Y, rcClient.Width, Math.Min(_rc.HeaderHeight, rcClient.Height));
			RowsBounds = Rectangle.FromLTRB(rcClient.X, HeaderBounds.Bottom, rcClient.Right, Math.Max(HeaderBounds.Bottom, rcClient.Bottom));
		}

		/// <summary>
		/// Lays out the visible columns (stretched in proportion to their widths over the width left of
		/// the indicator) and the rows from nTopIndex on that fit.
		/// </summary>
		internal void CalcViewInfo(List<TreeListColumn> listVisibleColumns, IList<TreeListNode> listVisibleNodes, int nTopIndex)
		{
			ColumnsInfo.Clear();
			RowsInfo.Clear();

			int nLeft = ClientBounds.X + _rc.IndicatorWidth;
			int nAvailable = Math.Max(0, ClientBounds.Right - nLeft);
			long nTotal = 0;
			foreach (TreeListColumn column in listVisibleColumns)
			{
				nTotal += column.Width;
			}
			int x = nLeft;
			long nSoFar = 0;
			for (int i = 0; i < listVisibleColumns.Count; i++)
			{
				nSoFar += listVisibleColumns[i].Width;
				int nRight = nLeft + (int)(nTotal > 0 ? (nSoFar * nAvailable) / nTotal : 0);
				ColumnsInfo.Add(new ColumnInfo(listVisibleColumns[i], new Rectangle(x, HeaderBounds.Y, nRight - x, HeaderBounds.Height)));
				x = nRight;
			}
			_nTreeColumnLeft = (ColumnsInfo.Count > 0) ? ColumnsInfo[0].Bounds.Left : nLeft;
			_nTreeColumnRight = (ColumnsInfo.Count > 0) ? ColumnsInfo[0].Bounds.Right : ClientBounds.Right;

			int nTop = RowsBounds.Top;
			for (int i = Math.Max(0, nTopIndex); i < listVisibleNodes.Count && nTop < RowsBounds.Bottom; i++)
			{
				RowsInfo.Add(CalcRowInfo(listVisibleNodes[i], nTop));
				nTop += _rc.RowHeight;
			}
		}

		private RowInfo CalcRowInfo(TreeListNode node, int nTop)
		{
			RowInfo ri = new RowInfo(node, new Rectangle(ClientBounds.X, nTop, ClientBounds.Width, _rc.RowHeight));
			if (_rc.IndicatorWidth > 0)
			{
				ri.IndicatorBounds = new Rectangle(ClientBounds.X, nTop, _rc.IndicatorWidth, _rc.RowHeight);
			}
			int nLevels = GetIndentLevels(node);
			if (nLevels > 0 && node.HasChildren && _treeList.OptionsView.ShowButtons)
			{
				int nSlotLeft = _nTreeColumnLeft + (nLevels - 1) * _rc.LevelWidth;
				ri.ButtonBounds = new Rectangle(nSlotLeft + (_rc.LevelWidth - 9) / 2, nTop + (_rc.RowHeight - 9) / 2, 9, 9);
			}
			if (_rc.CheckWidth > 0)
			{
				int nCheckLeft = _nTreeColumnLeft + nLevels * _rc.LevelWidth;
				ri.CheckBounds = new Rectangle(nCheckLeft + (_rc.CheckWidth - 13) / 2, nTop + (_rc.RowHeight - 13) / 2, 13, 13);
			}
			CalcSelectImage(ri);
			CalcStateImage(ri);
			Point ptData = GetDataBoundsLocation(node, nTop);
			ri.DataBounds = Rectangle.FromLTRB(Math.Min(ptData.X, _nTreeColumnRight), ptData.Y, _nTreeColumnRight, ptData.Y + _rc.RowHeight);
			return ri;
		}

		private int GetIndentLevels(TreeListNode node)
		{
			return node.Level + (_treeList.OptionsView.ShowRoot ? 1 : 0);
		}

		private int GetImagesLeft(TreeListNode node)
		{
			return _nTreeColumnLeft + GetIndentLevels(node) * _rc.LevelWidth + _rc.CheckWidth;
		}

		/// <summary>
		/// The top-left corner of the node's data (text) in the first column: after the indent, the
		/// check box and the select and state image slots.
		/// </summary>
		protected virtual Point GetDataBoundsLocation(TreeListNode node, int top)
		{
			int x = GetImagesLeft(node) + _rc.SelectImageSize.Width + _rc.StateImageSize.Width;
			if (_rc.SelectImageSize.Width + _rc.StateImageSize.Width > 0)
			{
				x += 2;
			}
			return new Point(x, top);
		}

		/// <summary>
		/// Places the row's state image after the select image slot, centred in the row; Point.Empty when
		/// the tree has no state images.
		/// </summary>
		protected virtual void CalcStateImage(RowInfo ri)
		{
			if (Size.Empty == _rc.StateImageSize)
			{
				ri.StateImageLocation = Point.Empty;
				return;
			}
			ri.StateImageLocation = new Point(GetImagesLeft(ri.Node) + _rc.SelectImageSize.Width, ri.Bounds.Top + (_rc.RowHeight - _rc.StateImageSize.Height) / 2);
		}

		/// <summary>
		/// Places the row's select image after the check box, centred in the row; Point.Empty when the
		/// tree has no select images.
		/// </summary>
		protected virtual void CalcSelectImage(RowInfo ri)
		{
			if (Size.Empty == _rc.SelectImageSize)
			{
				ri.SelectImageLocation = Point.Empty;
				return;
			}
			ri.SelectImageLocation = new Point(GetImagesLeft(ri.Node), ri.Bounds.Top + (_rc.RowHeight - _rc.SelectImageSize.Height) / 2);
		}

		/// <summary>The row showing the node, or null when it is scrolled out or collapsed away.</summary>
		internal RowInfo FindRow(TreeListNode node)
		{
			return RowsInfo.Find(delegate(RowInfo ri) { return ri.Node == node; });
		}

		/// <summary>The layout of the visible column, or null.</summary>
		internal ColumnInfo FindColumn(TreeListColumn column)
		{
			return ColumnsInfo.Find(delegate(ColumnInfo ci) { return ci.Column == column; });
		}

		/// <summary>
		/// The bounds of a cell's data: the first column's cell starts at the row's data location.
		/// Rectangle.Empty when the row or column is not shown.
		/// </summary>
		internal Rectangle GetCellDataBounds(RowInfo ri, ColumnInfo ci)
		{
			if (ri == null || ci == null)
			{
				return Rectangle.Empty;
			}
			if (ColumnsInfo.Count > 0 && ColumnsInfo[0] == ci)
			{
				return ri.DataBounds;
			}
			return new Rectangle(ci.Bounds.X, ri.Bounds.Y, ci.Bounds.Width, ri.Bounds.Height);
		}
	}
}
