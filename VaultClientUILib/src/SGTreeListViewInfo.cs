using System;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Nodes;
using System.Drawing; // Size
using System.Windows.Forms; // ImageList


namespace VaultClientUILib
{
	/// <summary>
	/// Implements the TreeListViewInfo for a change in the layout of nodes due to
	/// a bug in the treelist where row height was temporarily less than the select image size.
	/// </summary>
	public class SGTreeListViewInfo : TreeListViewInfo
	{
		/// <summary>
		/// Creates a new instance containing information about the visual appearance of a tree list.
		/// </summary>
		/// <param name="treeList">The SGXtraTreeList for which to create the detailed visual display
		/// information.</param>
		public SGTreeListViewInfo(SGXtraTreeList treeList)
			: base(treeList)
		{
		}

		#region Imported zCode
		protected override Point GetDataBoundsLocation(TreeListNode node, int top)
		{
			// The base location is moved left by the width of each image slot whose index is
			// invalid by the test below.
			Point ptRet = base.GetDataBoundsLocation(node, top);

			// Btw, Size.Empty = {Width=0, Height=0}
			if (TreeList != null && !((SGXtraTreeList)TreeList).IndentInvalidImageIndex)
			{
				if (Size.Empty != RC.SelectImageSize)
				{
					// special case for invalid image index; fill in blank space
					if ((node.SelectImageIndex < 0) || ((TreeList.SelectImageList != null) && (TreeList.SelectImageList is ImageList) && (((ImageList) TreeList.SelectImageList).Images.Count < node.SelectImageIndex)))
					{ // in this case, Image is null
						// The test treats an index below 0, or above the image count, as having no
						// image.
						ptRet.X -= RC.SelectImageSize.Width;
					}
				}

				if (Size.Empty != RC.StateImageSize)
				{
					// special case for invalid image index; fill in blank space
					if ((node.StateImageIndex < 0) || ((TreeList.StateImageList != null) && (TreeList.StateImageList is ImageList) && (((ImageList) TreeList.StateImageList).Images.Count < node.StateImageIndex)))
					{ // in this case, Image is null
						// Both shifts can apply. For example, with 16-pixel select and state
						// images, the data moves 32 pixels left.
						ptRet.X -= RC.StateImageSize.Width; // compress further (state image was changed to select image space)
					}
				}
			}
			
			return ptRet;
		}

		protected override void CalcStateImage(RowInfo ri)
		{
			base.CalcStateImage(ri);

			if ((TreeList != null) && !((SGXtraTreeList)TreeList).IndentInvalidImageIndex && (Size.Empty != RC.SelectImageSize))
			{
				// special case for invalid image index; fill in blank space
				if ((ri.Node.SelectImageIndex < 0) || ((TreeList.SelectImageList != null) && (TreeList.SelectImageList is ImageList) && (((ImageList) TreeList.SelectImageList).Images.Count < ri.Node.SelectImageIndex)))
				{ // in this case, Image is null
					// This moves the state image into the slot left by the missing select image.
					ri.StateImageLocation.X -= RC.SelectImageSize.Width; // compress further
				}
			}
		}

		protected override void CalcSelectImage(RowInfo ri)
		{
			base.CalcSelectImage(ri);

			if ((TreeList != null) && !((SGXtraTreeList)TreeList).IndentInvalidImageIndex)
			{
				// special case for invalid image index; fill in blank space
				if ((ri.Node.SelectImageIndex < 0) || ((TreeList.SelectImageList != null) && (TreeList.SelectImageList is ImageList) && (((ImageList) TreeList.SelectImageList).Images.Count < ri.Node.SelectImageIndex)))
				{ // in this case, Image is null
					// The select image of a node with an invalid index is placed at Point.Empty.
					ri.SelectImageLocation = Point.Empty;
				}
			}
		}

		#endregion
	}
}
