using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Object flag bits of the tree rows (the objtype | properties column the procedures return).
	/// </summary>
	public partial class VaultRepUtil
	{
		/// <summary>The object is a folder.</summary>
		public const int OBJ_FLAG_FOLDER = 1;
		/// <summary>The object is a branch.</summary>
		public const int OBJ_FLAG_BRANCHED = 4;
		/// <summary>The object is a snapshot.</summary>
		public const int OBJ_FLAG_SNAPSHOT = 8;
		/// <summary>The object is virtual (holds no data of its own).</summary>
		public const int OBJ_FLAG_VIRTUAL = 16;
	}
}
