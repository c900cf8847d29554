using System;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Called by GlanceBarManager on the list view's thread to make the list rows for the objects
	/// that GlanceBarManagerItemsNeeded returned, one row per object in the same order.
	/// </summary>
	public delegate ListViewItem[] GlanceBarManagerCreateListViewItems(object[] objs);
}
