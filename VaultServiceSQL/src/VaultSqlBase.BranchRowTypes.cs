using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Row and transaction kinds of the branch procedures.
	/// </summary>
	public partial class VaultSqlBase
	{
		/// <summary>
		/// Kind of a branch transaction (the tx type passed to BranchObject).
		/// </summary>
		public enum OBJ_TYPE : byte
		{
			/// <summary>The branch makes a new master (a real branch, not a snapshot).</summary>
			MasterOfBranch = 1
		}

		/// <summary>
		/// Kind of a row the branch procedure returns (column 0).
		/// </summary>
		public enum ITEM_TYPE
		{
			/// <summary>The root of the branched tree.</summary>
			Root = 1
		}
	}
}
