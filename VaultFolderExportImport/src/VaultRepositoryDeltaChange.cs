namespace VaultFolderExportImport
{
	/// <summary>
	/// Values of a repository delta entry's Change (VaultFSObjectDelta.Change).
	/// </summary>
	internal sealed class VaultRepositoryDeltaChange
	{
		public const int Add = VaultLib.VaultCommon.DeltaChangeType_Add;
		public const int Delete = VaultLib.VaultCommon.DeltaChangeType_Delete;
	}
}
