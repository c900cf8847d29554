using System;

namespace VaultClientUILib
{
	/// <summary>
	/// What happened to a VsTabStrip's item.
	/// </summary>
	public enum VsTabStripItemChangeTypes
	{
		Added,
		Removed,
		SelectionChanged
	}
}
