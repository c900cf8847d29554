using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Source-control object kinds, as the tree objects' Type holds them.
	/// </summary>
	public sealed class vSCC
	{
		private vSCC() {}

		/// <summary>
		/// Kind of a repository object (the objtype column: 1 folder, 2 file).
		/// </summary>
		public enum ItemType : short
		{
			/// <summary>A folder.</summary>
			Folder = 1,
			/// <summary>A file.</summary>
			File = 2
		}
	}
}
