// Stands in for the sizes part (RC) of DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo (not served): the sizes of
// the elements a tree list row is built from.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.ViewInfo
{
	/// <summary>
	/// Element sizes of a TreeList, worked out from its font, options and image lists.
	/// </summary>
	public class ResourceInfo
	{
		private Size _szSelectImage = Size.Empty;
		private Size _szStateImage = Size.Empty;

		internal int RowHeight;
		internal int HeaderHeight;
		internal int LevelWidth;
		internal int CheckWidth;
		internal int IndicatorWidth;

		/// <summary>The size of an image in the tree's SelectImageList; Size.Empty when it has none.</summary>
		public Size SelectImageSize
		{
			get { return _szSelectImage; }
		}

		/// <summary>The size of an image in the tree's StateImageList; Size.Empty when it has none.</summary>
		public Size StateImageSize
		{
			get { return _szStateImage; }
		}

		internal void Calc(TreeList treeList, int nCustomRowHeight)
		{
			ImageList ilSelect = treeList.SelectImageList as ImageList;
			ImageList ilState = treeList.StateImageList as ImageList;
			_szSelectImage = (ilSelect != null) ? ilSelect.ImageSize : Size.Empty;
			_szStateImage = (ilState != null) ? ilState.ImageSize : Size.Empty;

			int nFontHeight = treeList.Font.Height;
			int nMinRowHeight = nFontHeight + 2;
			int nRowHeight = Math.Max(nFontHeight + 4, 17);
			nRowHeight = Math.Max(nRowHeight, _szSelectImage.Height + 2);
			nRowHeight = Math.Max(nRowHeight, _szStateImage.Height + 2);
			RowHeight = (nCustomRowHeight > 0) ? Math.Max(nCustomRowHeight, nMinRowHeight) : nRowHeight;
			HeaderHeight = nFontHeight + 8;
			LevelWidth = 18;
			CheckWidth = treeList.OptionsView.ShowCheckBoxes ? 18 : 0;
			IndicatorWidth = treeList.OptionsView.ShowIndicator ? 12 : 0;
		}
	}
}
