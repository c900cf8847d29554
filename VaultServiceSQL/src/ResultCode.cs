using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Result codes of the path and database-version checks of VaultServiceSQLSystem.
	/// </summary>
	public sealed class ResultCode
	{
		/// <summary>The check passed.</summary>
		public const int Success = 0;
		/// <summary>The path is empty or not valid.</summary>
		public const int BadPath = 1240;
		/// <summary>No database connection to check with.</summary>
		public const int InvalidDatabase = 1241;

		private ResultCode() {}
	}
}
