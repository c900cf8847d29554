using System;

namespace VaultClientUILib
{
	/// <summary>
	/// Handles VsTabStrip.TabStripItemSelectionChanged.
	/// </summary>
	public delegate void TabStripItemChangedHandler(TabStripItemChangedEventArgs e);
}
