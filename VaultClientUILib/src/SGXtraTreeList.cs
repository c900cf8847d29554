using System;
using System.ComponentModel;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.ViewInfo;

namespace VaultClientUILib
{
	/// <summary>
	/// Tree list whose layout is made by SGTreeListViewInfo, so nodes without a valid select or
	/// state image don't keep an empty image slot in front of their data.
	/// </summary>
	public class SGXtraTreeList : TreeList
	{
		private bool _bIndentInvalidImageIndex = false;

		/// <summary>
		/// True keeps the empty image slot of a node whose image index is invalid (the plain tree
		/// list layout); false, the default, moves the node's data left over it.
		/// </summary>
		[DefaultValue(false)]
		public bool IndentInvalidImageIndex
		{
			get { return _bIndentInvalidImageIndex; }
			set
			{
				if (_bIndentInvalidImageIndex != value)
				{
					// BeginInit/EndInit lays the tree out again with the new setting.
					BeginInit();
					_bIndentInvalidImageIndex = value;
					EndInit();
				}
			}
		}

		/// <summary>
		/// Lays the tree out with SGTreeListViewInfo.
		/// </summary>
		protected override TreeListViewInfo CreateViewInfo()
		{
			return new SGTreeListViewInfo(this);
		}
	}
}
