using System;

namespace VaultClientUILib
{
	/// <summary>
	/// Called by GlanceBarManager on a worker thread for the data of the list rows startIndex to
	/// endIndex (both inclusive); returns one object per row, in row order.
	/// </summary>
	public delegate object[] GlanceBarManagerItemsNeeded(int startIndex, int endIndex);
}
