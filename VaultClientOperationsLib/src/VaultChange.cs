namespace VaultClientOperationsLib
{
	/// <summary>
	/// The change codes of the entries of a repository delta (VaultFolderDelta.Change and
	/// VaultFileDelta.Change), as the server's GetRepositoryDelta procedure gives them.
	/// added and deleted are VaultCommon.DeltaChangeType_Add and _Delete.
	/// </summary>
	public sealed class VaultChange
	{
		public const int unchanged	= 0;
		public const int added		= 1;
		public const int deleted	= 2;
		public const int modified	= 5;
		public const int renamed	= 4;

		private VaultChange()
		{
		}
	}
}
