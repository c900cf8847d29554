// Stands in for DevExpress.XtraTreeList.ViewInfo.RowInfo (not served): where the parts of one visible row are drawn.
using System.Drawing;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.ViewInfo
{
	/// <summary>
	/// The layout of one visible row: its bounds and where its button, check box, images and data go.
	/// The image locations are fields, so a TreeListViewInfo override can move them in place.
	/// </summary>
	public class RowInfo
	{
		private readonly TreeListNode _node;

		/// <summary>The top-left corner of the node's select image.</summary>
		public Point SelectImageLocation = Point.Empty;

		/// <summary>The top-left corner of the node's state image.</summary>
		public Point StateImageLocation = Point.Empty;

		internal Rectangle Bounds;
		internal Rectangle ButtonBounds = Rectangle.Empty;
		internal Rectangle CheckBounds = Rectangle.Empty;
		internal Rectangle DataBounds;
		internal Rectangle IndicatorBounds = Rectangle.Empty;

		internal RowInfo(TreeListNode node, Rectangle bounds)
		{
			_node = node;
			Bounds = bounds;
		}

		/// <summary>The node shown in the row.</summary>
		public TreeListNode Node
		{
			get { return _node; }
		}
	}
}
