namespace VaultFolderExportImport
{
	/// <summary>
	/// Status codes of VaultFolderExportImportException.
	/// </summary>
	internal class VaultFolderExportImportExceptionTypes
	{
		/// <summary>The export could not find the transaction it was to process next.</summary>
		public const int Export_CannotFindTransactionIndex = 2001;
	}
}
