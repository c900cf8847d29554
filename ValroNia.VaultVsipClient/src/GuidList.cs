using System;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Guid of the source control package; it also names the package's source control provider
	/// service in the registry.
	/// </summary>
	static class GuidList
	{
		public const string guidPkgString = "B08EF67B-48EA-4D00-A970-81A34A02B4AC";

		public static readonly Guid guidPkg = new Guid(guidPkgString);

		/// <summary>
		/// The package's command set: its command table (VaultVsipClient.vsct) places these ids on
		/// the File > Vault menu and the Solution Explorer context menus.
		/// </summary>
		public const string guidCmdSetString = "5A1E0A10-3C2B-4E0B-9B7A-2F6E1C0D4B21";

		public static readonly Guid guidCmdSet = new Guid(guidCmdSetString);
	}

	/// <summary>
	/// Command ids in the package's command set.
	/// </summary>
	static class PkgCmdIDList
	{
		public const int cmdidOpenFromVault = 0x100;
		public const int cmdidAddSolution = 0x101;
		public const int cmdidChangeBindings = 0x102;
		public const int cmdidGoOnline = 0x103;
		public const int cmdidGetLatest = 0x104;
		public const int cmdidCheckOut = 0x105;
		public const int cmdidUndoCheckOut = 0x106;
		public const int cmdidCheckIn = 0x107;
		public const int cmdidCommitAll = 0x108;
		public const int cmdidDiff = 0x109;
		public const int cmdidShowBlame = 0x10A;
		public const int cmdidRefresh = 0x10B;
		public const int cmdidPendingChanges = 0x10C;
	}
}
