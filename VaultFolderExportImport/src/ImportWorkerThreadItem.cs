/*
 * Pairs an import command with the delegate that receives it when it completes, and exposes both
 * through getters only.
 */
namespace VaultFolderExportImport
{
	class ImportWorkerThreadItem
	{
		#region Constructor
		public ImportWorkerThreadItem(ImportCommand ic, CompletedImportCommandAsyncDelegate cicad)
		{
			_ic = ic;
			_cicad = cicad;
		}

		#endregion Constructor

		public ImportCommand Cmd { get { return _ic; } }
		public CompletedImportCommandAsyncDelegate Delegate { get { return _cicad; } }

		private ImportCommand _ic;
		private CompletedImportCommandAsyncDelegate _cicad;
	}
}
