// Part of the stand-in for DevExpress.XtraTreeList (not served): where one visible column is drawn.
using System.Drawing;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.ViewInfo
{
	/// <summary>
	/// The header bounds of one visible column; its cells share the header's left and width.
	/// </summary>
	internal class ColumnInfo
	{
		internal readonly TreeListColumn Column;
		internal Rectangle Bounds;

		internal ColumnInfo(TreeListColumn column, Rectangle bounds)
		{
			Column = column;
			Bounds = bounds;
		}
	}
}
