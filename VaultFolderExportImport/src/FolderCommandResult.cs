namespace VaultFolderExportImport
{
	/// <summary>
	/// Result codes of the import commands: ResultOk, or a server status code.
	/// </summary>
	internal class FolderCommandResult
	{
		/// <summary>The command succeeded.</summary>
		public const int ResultOk = 0;
	}
}
